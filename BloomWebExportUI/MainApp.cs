/*
 * Lets the user paste a JSON token, export it to a chosen file and watch progress. Every edit of
 * the text box parses the token into bloomToken and checks its url. Clicking the button asks for a
 * save path and writes a copy of the token, with sas blanked, to a random temp file. It then
 * passes the token to a ThreadObject and awaits the export. Native progress JSON reaches
 * c_importProgressBar_cb on the caller's thread and is marshalled to the UI with Invoke. After a
 * successful export the token is reset and the text box cleared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web.Script.Serialization;
using System.IO;

namespace BloomWebExportUI
{
    public partial class MainApp : Form
    {
        /// <summary>
        /// Last token parsed from the text box. After a parse failure or a bad url it is Reset, so
        /// url is "" then. Clearing the text box alone leaves it as it was.
        /// </summary>
        private AdBloomWebToken bloomToken;
        /// <summary>
        /// Null until the first export, then replaced on each click. The progress callback reads it
        /// to drop updates once cancellation is requested.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public MainApp()
        {
            InitializeComponent();

            // The path is relative to the working directory, and ExtractAssociatedIcon throws if
            // the file is not there.
            this.Icon = Icon.ExtractAssociatedIcon("DesktopIcon.ico");
            this.Text = "Export Cloud Engine data from web token";

            idStatusMessageValue.Text = "Paste security token from Cloud Engine Explorer above";
            cancellationTokenSource = null;
        }

        #region Native Functions
        [DllImport("BloomWebExport.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern void BloomWebExporter_test([MarshalAs(UnmanagedType.LPStr)]String sjson_BloomToken);
        #endregion

        /// <summary>
        /// Async void handler. An exception thrown by the awaited export is caught below and shown
        /// in a message box rather than escaping to the message loop.
        /// </summary>
        private async void btnExport_Click(object sender, EventArgs e)
        {
            // Configure save file dialog box
			SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "e57 format|*.e57|RCP format|*.rcp";
			dlg.Title = "Save the pointcloud File";			
			dlg.ShowDialog();
			dlg.Dispose(); // FileName stays readable
			// The dialog result is ignored. A cancelled dialog leaves FileName empty, and that is
			// what stops the export here.
			if (dlg.FileName == "")
			{
				idStatusMessageValue.Text = "Please provide a valid filename";
				return;
			}  
			            
            // These overwrite whatever the pasted token held, so every export runs with max_level
            // -1 and importCoorSys 1.
            bloomToken.max_level = -1;
            bloomToken.output_filename = dlg.FileName;
            bloomToken.importCoorSys = 1;

            //--------------------------------------------------------------
            // Serialize the security token for testing
            //--------------------------------------------------------------
            JavaScriptSerializer js = new JavaScriptSerializer();
            // AdBloomWebToken is a struct, so this assignment copies it, and blanking sas here
            // does not touch bloomToken.
            AdBloomWebToken savedToken = bloomToken;
            savedToken.sas = "";
            String serializedSecurityToken = js.Serialize(savedToken);
            // The temp file gets a new random name on each click and is not deleted here.
            File.WriteAllText(Path.GetTempPath()+ Path.GetRandomFileName(),
                serializedSecurityToken);
            try
            {
                cancellationTokenSource = new CancellationTokenSource();
                ThreadObject threadObject = new ThreadObject();
                threadObject.m_progressCB = c_importProgressBar_cb;
                // The await resumes on the UI thread, so the Reset and the text box update below
                // run there. The returned ExportResult is discarded.
                await threadObject.btn_Click(bloomToken, cancellationTokenSource);

                // Clearing the text raises TextChanged again with empty text, and that handler
                // returns early without touching the status label.
                bloomToken.Reset();
                richTextBoxURL.Text = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Called from whatever thread the native code reports on. It clamps the percentage because
        /// ProgressBar.Value throws outside 0..100: 130 becomes 100 and -5 becomes 0.
        /// </summary>
        private void c_importProgressBar_cb(String serializedProgressData)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            AdBloomProgressData _progressData = js.Deserialize<AdBloomProgressData>(serializedProgressData);
            if(_progressData.progress0_100< 0)
            {
                _progressData.progress0_100 = 0;
            }
            if (_progressData.progress0_100 > 100)
            {
                _progressData.progress0_100 = 100;
            }
            if (cancellationTokenSource!=null && cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }
            try
            {
                // Invoke blocks this thread until the UI thread has run the update. Any exception
                // from it, such as on a disposed form, is caught and ignored.
                this.Invoke(new MethodInvoker(() =>
                {
                    progressBar1.Visible = true;
                    progressBar1.Value = _progressData.progress0_100;
                    progressBar1.Refresh();
                    // An empty message leaves the previous status text on screen.
                    if (!String.IsNullOrEmpty(_progressData.message))
                    {
                        idStatusMessageValue.Text = _progressData.message;
                        idStatusMessageValue.ForeColor = Color.FromArgb(0, 0, 0);
                        idStatusMessageValue.Refresh();
                    }
                }));
            }
            catch(Exception )
            {
            }
        }

        /// <summary>
        /// Runs on every edit, so half-typed JSON fails to parse, shows the red error and resets
        /// the token until the text parses.
        /// </summary>
        private void richTextBoxURL_TextChanged(object sender, EventArgs e)
        {
            String serializedBloomToken = richTextBoxURL.Text;
            serializedBloomToken = serializedBloomToken.Trim();
            if(String.IsNullOrEmpty(serializedBloomToken))
            {
                return;
            }
            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Replaces the whole struct. Fields missing from the JSON get their default
                // values, such as null or 0.
                bloomToken = js.Deserialize<AdBloomWebToken>(serializedBloomToken);

                // validate that URL looks ok, would return false if there are invalid characters in the string
                if (!System.Uri.IsWellFormedUriString(bloomToken.url, System.UriKind.Absolute))
				{
					idStatusMessageValue.Text = "Error: Please use a URL such as https://pointdata.example/<ProjectPath>";
					idStatusMessageValue.ForeColor = Color.FromArgb(220, 0, 0);
                    bloomToken.Reset();
				}
			}
			catch
			{
                idStatusMessageValue.Text = "Error: Please paste a valid token from a site or subdomain of https://pointdata.example";
                idStatusMessageValue.ForeColor = Color.FromArgb(220, 0, 0);
                bloomToken.Reset();
            }
        }

        private void MainApp_Load(object sender, EventArgs e)
        {

        }
    }

}
