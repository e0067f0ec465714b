namespace BloomWebExportUI
{
    partial class MainApp
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.richTextBoxURL = new System.Windows.Forms.TextBox();
            this.btnExport = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.idStatusMessageValue = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // richTextBoxURL
            // 
            this.richTextBoxURL.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.richTextBoxURL.Location = new System.Drawing.Point(33, 61);
            this.richTextBoxURL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.richTextBoxURL.Multiline = true;
            this.richTextBoxURL.Name = "richTextBoxURL";
            this.richTextBoxURL.Size = new System.Drawing.Size(876, 139);
            this.richTextBoxURL.TabIndex = 1;
            this.richTextBoxURL.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.richTextBoxURL.TextChanged += new System.EventHandler(this.richTextBoxURL_TextChanged);
            // 
            // btnExport
            // 
            this.btnExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExport.Location = new System.Drawing.Point(34, 265);
            this.btnExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(172, 54);
            this.btnExport.TabIndex = 6;
            this.btnExport.Text = "Save as...";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(36, 362);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(157, 30);
            this.label1.TabIndex = 7;
            this.label1.Text = "Save status";
            // 
            // idStatusMessageValue
            // 
            this.idStatusMessageValue.AutoSize = true;
            this.idStatusMessageValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.idStatusMessageValue.Location = new System.Drawing.Point(36, 430);
            this.idStatusMessageValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.idStatusMessageValue.MaximumSize = new System.Drawing.Size(880, 0);
            this.idStatusMessageValue.Name = "idStatusMessageValue";
            this.idStatusMessageValue.Size = new System.Drawing.Size(871, 58);
            this.idStatusMessageValue.TabIndex = 8;
            this.idStatusMessageValue.Text = "The file O:\\vs19\\fea50\\IO\\assemble_api\\BloomWebExportUI\\MainApp.cs cannot be modified " +
    "in the designer while building or debugging.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label2.Location = new System.Drawing.Point(28, 27);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(743, 29);
            this.label2.TabIndex = 9;
            this.label2.Text = "Paste security token of data copied from Cloud Engine Explorer here";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(42, 403);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(648, 23);
            this.progressBar1.TabIndex = 10;
            // 
            // MainApp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1055, 535);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.idStatusMessageValue);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.richTextBoxURL);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "MainApp";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.MainApp_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox richTextBoxURL;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label idStatusMessageValue;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
