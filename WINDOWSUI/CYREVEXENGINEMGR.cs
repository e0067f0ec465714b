/*
 * A Revit dialog that moves data between the open Revit document and an external engine reached
 * through the native AdBloom.dll. The constructor initializes the native side, registers a status
 * callback and starts a 2-second timer that polls for the "BloomCE" member; update_ui turns that
 * flag and the chosen source radio into button states and status text. Import opens one
 * Transaction in tx, awaits the web or desktop importer, then pulls point clouds and DWGs by index
 * through the m_adoc handle, and commits only if something arrived. Export writes the active 3D
 * view to a temporary IFC file and hands its path, the project position and scope and section
 * boxes to the native side. Cancel and the import's failure path both roll back tx and clear it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System.Runtime.Versioning;

using System.Runtime.InteropServices;

namespace DrariDor
{
    /// <summary>
    /// Tells the .NET platform analyzer that this type is Windows-only, matching its use of
    /// WinForms and a native Windows DLL.
    /// </summary>
    [SupportedOSPlatform("windows")]

    public class CYREVEXENGINEMGR : System.Windows.Forms.Form
    {
        /// <summary>
        /// Source of the Revit application whose active document and view the import and export
        /// handlers act on.
        /// </summary>
        ExternalCommandData commandData;
        /// <summary>
        /// Last seen answer of AdBloom_has_member("BloomCE"); the timer compares each new answer
        /// with it so that update_ui runs only on a change.
        /// </summary>
        bool IsBloomAvailable;
        /// <summary>
        /// Filled by richTextBoxURL_TextChanged from pasted JSON and reset whenever parsing or URL
        /// validation fails; a non-empty url selects the web importer and adds url, sas and
        /// max_level to the import options.
        /// </summary>
        AdBloomWebToken bloomToken;

        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, so TimerEventProcessor can update
        /// controls directly.
        /// </summary>
        System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Null until the first import; each import creates a fresh one, and Cancel_Click cancels
        /// it only when it exists.
        /// </summary>
        System.Threading.CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// These three flags are always true in this class and reach the import options as 1
        /// through Convert.ToInt32.
        /// </summary>
        bool IsDwg = true;
        bool IsFittedCylinders = true;
        bool IsPointCloud = true;
        /// <summary>
        /// Static, so it is shared by every instance; the constructor and the download link read
        /// new_important_version before new_version.
        /// </summary>
        public static AdBloomVersioning versioning;

        /// <summary>
        /// Zero whenever no import handle is open; it is set from the importer's result, passed to
        /// the per-index AdBloom_import calls and ended through AdBloomRevNav_importend.
        /// </summary>
        public IntPtr m_adoc = IntPtr.Zero; // should be a handle to ad_cloud_document

        /// <summary>
        /// Holds what the importer returned: the point cloud and DWG counts that drive the import
        /// loops, and the remote position that setInternalOrigin compares against.
        /// </summary>
        private RevitImportedData m_importedData;

        bool m_userPressedCancel = false;

        /// <summary>
        /// The import's transaction, shared with Cancel_Click; it is null whenever no import is
        /// open, and every exit path of the import or cancel sets it back to null.
        /// </summary>
        Transaction tx;

        /// <summary>
        /// Designer container; it is disposed in Dispose only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gb_Import;
        private System.Windows.Forms.Button btn_Import;
        private System.Windows.Forms.GroupBox gb_Export;
        private System.Windows.Forms.Button btn_Export;
        private System.Windows.Forms.Label LabelExport;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label idStatusMessageValue;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.RadioButton radioButtonBrowser;
        private System.Windows.Forms.RadioButton radioButtonDesktop;
        private System.Windows.Forms.Label labelRadioBrowser;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.RichTextBox richTextBoxURL;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.GroupBox gb_status;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonMaxPts;
        private System.Windows.Forms.RadioButton radioButton20M;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.GroupBox gb_license;
        private System.Windows.Forms.Button button_refresh;
        private System.Windows.Forms.Button button_activate;
        private System.Windows.Forms.TextBox textBox_license;
        private System.Windows.Forms.Label label_license;
        private System.Windows.Forms.Button button_settings;
        private System.Windows.Forms.GroupBox gb_version;
        private System.Windows.Forms.Label idNewVersion;
        private System.Windows.Forms.Label idCurrentVersionValue;
        private System.Windows.Forms.Label idCurrentVersion;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel idDownloadLink;

        /// <summary>
        /// These delegate signatures must match what AdBloom.dll calls back with; a delegate handed
        /// to native code has to stay referenced from a field, or the garbage collector may collect
        /// it while the native side still holds its pointer.
        /// </summary>
        delegate void C_BloomStatus_CB(string bloom_status);
        C_BloomStatus_CB m_bloomStatusCB; // held while the native library keeps it
        delegate void C_ChatMemberJoined_CB(string chat_member, int joined);
        delegate void C_ImportStart_CB(IntPtr adoc, int nPlane, int nCyl, int nPointCloud);
        delegate void C_ImportFinishRevNav_CB(IntPtr adoc, String serializedImportOptions);
        delegate void C_AdProgressData_CB(String serializedProgressData);

        /// <summary>
        /// Every native entry point uses the Cdecl convention, and string parameters marked LPStr
        /// are marshalled as ANSI char pointers.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloomRevNav_tell_bloomce_request_import([MarshalAs(UnmanagedType.LPStr)] string serializedImportOptions);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void AdBloomRevNav_importend(IntPtr adoc);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool AdBloomRevNav_cancelImport();

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static bool AdBloom_initialize([MarshalAs(UnmanagedType.LPStr)] string self);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool AdBloom_has_member([MarshalAs(UnmanagedType.LPStr)] string chat_member);

        /// <summary>
        /// The caller supplies a StringBuilder and its capacity in len; the import loop treats a
        /// return value of 0 as success and then reads a file path from the buffer.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int AdBloom_importpointcloud(IntPtr adoc, int iPointCloud, 
            StringBuilder path_pointcloud, int len);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int AdBloom_importdwg(IntPtr adoc, int iDwg,
            StringBuilder path_dwg, int len);


        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int AdBloom_importcylinder(IntPtr adoc, int iCyl, GCylinder cyl);

        /// <summary>
        /// The parameters are passed by value and the scope box array is marshalled both in and
        /// out.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloom_export_to_bloomce_REVIT3(GRevitExportToBloom param,
            [Out, In] RevitScopeBox2[] vScopeBox);

        /// <summary>
        /// Setters that store native function pointers; the delegates passed to them need the same
        /// lifetime care as m_bloomStatusCB.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void AdBloomRevNav_set_importstart_cb(
  [MarshalAs(UnmanagedType.FunctionPtr)] C_ImportStart_CB _c_importstart_cb
);
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void AdBloomRevNav_set_cb(
  [MarshalAs(UnmanagedType.FunctionPtr)] C_ImportFinishRevNav_CB _c_importFinishRevNav_cb,
                [MarshalAs(UnmanagedType.FunctionPtr)] C_AdProgressData_CB _C_AdProgressData_CB
);
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void AdBloomRevNav_set_chat_member_joined_cb(
  [MarshalAs(UnmanagedType.FunctionPtr)] C_ChatMemberJoined_CB _c_chat_member_joined_cb
);
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void AdBloom_set_bloom_status_cb(
  [MarshalAs(UnmanagedType.FunctionPtr)] C_BloomStatus_CB _c_bloom_status_cb
); 

        /// <summary>
        /// Called from Dispose so that the native side drops the chat-member callback before the
        /// form is destroyed.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloom_reset_chat_member_joined_cb();

        /// <summary>
        /// Diagnostic logging sent to the native side; the import, export and base-point code log
        /// through it.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void print_line(string str);

 

        /// <summary>
        /// The order here matters: AdBloom_initialize runs before every other native call, and
        /// InitializeComponent must run before anything touches controls, because
        /// update_ui_bloom_status writes to buttons and the status label.
        /// </summary>
        public CYREVEXENGINEMGR(ExternalCommandData cData)
        {



            AdBloom_initialize("Revit");

            // Starts with no token, so imports take the desktop path until a valid token is
            // pasted.
            bloomToken.Reset();

            Helper_Reset();

            commandData = cData;

            InitializeComponent();

            this.Cancel.Enabled = false;

            // Checks presence right away so that the buttons and the status text are correct
            // before the timer first fires two seconds later.
            if (AdBloom_has_member("BloomCE"))
            {
                update_ui_bloom_status("BloomCE", 1);
            }
            else
            {
                update_ui_bloom_status("BloomCE", 0);
            }

            m_bloomStatusCB = bloom_status_cb;
            // From here on, native status messages overwrite the status label through
            // bloom_status_cb; Dispose unregisters it by passing null.
            AdBloom_set_bloom_status_cb(m_bloomStatusCB);

            this.gb_Export.Text = "Export to " + ProdInfo.shortName;
            this.gb_Import.Text = "Import from " + ProdInfo.shortName;
            this.Text = string.Format("Direct Connect to {0}", ProdInfo.longName);

            this.pictureBox1.ImageLocation = ProdInfo.pictureBoxImage;

            // Setting Checked raises CheckedChanged, whose handlers call update_ui, so the button
            // states are refreshed for the desktop source.
            this.radioButtonDesktop.Checked = true;
            this.radioButtonBrowser.Checked = false;

            // With the 20M option checked, a web import sends max_level -1 unless the user
            // switches to the maximum option.
            this.radioButton20M.Checked = true;
            this.radioButtonMaxPts.Checked = false;

            //check versioning information
            if (!String.IsNullOrEmpty(versioning.new_important_version))
            {
                // All three branches keep gb_version hidden; the first two still fill in the
                // current version and the link text, and an important version takes precedence
                // over an ordinary one.
                this.gb_version.Visible = false;
                this.idCurrentVersionValue.Text = versioning.current_version;
                this.idDownloadLink.Text = versioning.new_important_version;

            }
            else if (!String.IsNullOrEmpty(versioning.new_version))
            {
                this.gb_version.Visible = false;
                this.idCurrentVersionValue.Text = versioning.current_version;
                this.idDownloadLink.Text = versioning.new_version;
            }
            else
            {
                this.gb_version.Visible = false;
            }

            // The license group and the settings button stay hidden, and their click handlers are
            // empty.
            this.gb_license.Visible = false;
            this.button_settings.Visible = false;

            this.cancellationTokenSource = null;

            // The presence poll runs every 2000 ms until FormClosed stops it.
            myTimer.Tick += new EventHandler(TimerEventProcessor);
            myTimer.Interval = 2000;
            myTimer.Start();

            print_line("Revit Timer Event : start");


            // Stopping the timer on close ensures no tick queries the native side after the form
            // is gone.
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(CYREVEXENGINEMGR_FormClosed);
        }


        private void CYREVEXENGINEMGR_FormClosed(Object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            print_line("Revit Timer Event : destroy");
            myTimer.Stop();
        }

        // This is the method to run when the timer is raised.
        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // For example, if the flag was false and the poll now returns true,
            // update_ui_bloom_status sets the flag and update_ui enables both buttons and shows
            // the connected message.
            bool available = AdBloom_has_member("BloomCE");
            if (available == IsBloomAvailable)
            {
                return; // unchanged: keep the import's result, progress or error
            }
            if (available)
            {
                update_ui_bloom_status("BloomCE", 1);
            }
            else
            {
                update_ui_bloom_status("BloomCE", 0);
            }
        }
        ~CYREVEXENGINEMGR()
        {
        }

        /// <summary>
        /// Native status callback; it replaces the status label text with whatever string it
        /// receives.
        /// </summary>
        void bloom_status_cb(string bloom_status)
        {
            idStatusMessageValue.Text = bloom_status;
        }
        /// <summary>
        /// Decision table: if the member is available, both buttons are enabled with a black
        /// connected message. If not, the browser source still allows import, and its hint appears
        /// only when the label is empty, so a token error shown earlier survives. The desktop
        /// source disables import and asks the user to start the desktop app. Export is disabled
        /// whenever the member is not available.
        /// </summary>
        void update_ui()
        {
            if (IsBloomAvailable)
            {
                btn_Import.Enabled = true;
                btn_Export.Enabled = true;
                idStatusMessageValue.Text = string.Format("Connection to {0} is established", ProdInfo.shortName);
                idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0x00, 0x00, 0x00);
            }
            else
            {
                if (this.radioButtonBrowser.Checked)
                {
                    btn_Import.Enabled = true;
                    if (String.IsNullOrEmpty(idStatusMessageValue.Text))
                    {
                        idStatusMessageValue.Text =
                            "Please paste a token from cloud engine website";
                    }
                    idStatusMessageValue.ForeColor
                       = System.Drawing.Color.FromArgb(0x00, 0x00, 0x00);
                }
                else
                {
                    btn_Import.Enabled = false;
                    idStatusMessageValue.Text = string.Format("Please start {0} Desktop and load your project.", ProdInfo.shortName);
                }
                btn_Export.Enabled = false;
            }
        }

        /// <summary>
        /// Only "BloomCE" with joined equal to 1 or 0 changes the flag; any other name or value
        /// leaves it as it was, but update_ui still runs.
        /// </summary>
        void update_ui_bloom_status(string chat_member, int joined)
        {

            if (chat_member.Equals("BloomCE") && joined == 1)
            {
                IsBloomAvailable = true;
            }
            else if (chat_member.Equals("BloomCE") && joined == 0)
            {
                IsBloomAvailable = false;
            }
            update_ui();
        }
        /// <summary>
        /// Asks the native side directly each time instead of reading the cached IsBloomAvailable.
        /// </summary>
        public bool Helper_IsValid()
        {
            return AdBloom_has_member("BloomCE");
        }

        /// <summary>
        /// True only when no import handle is open and the "BloomCE" member is present.
        /// </summary>
        public bool Helper_KeepGoing()
        {
            return this.m_adoc == System.IntPtr.Zero && AdBloom_has_member("BloomCE");
        }

        void Helper_Reset()
        {
            this.m_adoc = System.IntPtr.Zero;
        }

        /// <summary>
        /// Async void click handler. It validates first (desktop source needs the member, and a
        /// document and a 3D view are required) and only then opens the transaction. Awaits resume
        /// on the WinForms UI thread, so the later Revit calls and control updates run there, and
        /// any exception after an await lands in the catch below.
        /// </summary>
        private async void btn_Import_Click(object sender, EventArgs e)
        {
            if (radioButtonDesktop.Checked && !IsBloomAvailable)
            {
                idStatusMessageValue.Text = string.Format("Please start {0} desktop and load your project, for the desktop option", ProdInfo.shortName);
                idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);
                return;
            }
            Autodesk.Revit.UI.UIDocument uidoc = this.commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;
            if (doc == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "No open Document");
                return;
            }

            Autodesk.Revit.DB.View3D view3d = doc.ActiveView as Autodesk.Revit.DB.View3D;
            if (view3d == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "Please run this command in a 3D view");
                return;
            }
            // A new transaction is created only when none is open; each exit path below nulls it
            // again.
            if (tx == null)
            {
                tx = new Transaction(doc, "BloomConnect");
            }
            try
            {
                // Everything below, from point cloud types and instances to DWG imports and the
                // project position, goes into this one transaction, so a single commit or rollback
                // keeps or undoes all of it.
                tx.Start();
                // Cancel becomes usable once there is a transaction for Cancel_Click to roll back.
                Cancel.Enabled = true;

                // The bar stays hidden until the first progress callback shows it.
                progressBar1.Visible = false;
                m_importedData = new RevitImportedData();
                m_adoc = System.IntPtr.Zero;

                var options = new RevitImportOptions(0);
                options.force_initialize();
                {
                    // Booleans become ints for the options, with true giving 1.
                    options.IsDwg = Convert.ToInt32(IsDwg);
                    options.IsFittedCylinders = Convert.ToInt32(IsFittedCylinders);
                    options.IsPointCloud = Convert.ToInt32(IsPointCloud);
                }
                // Fills options.coords in place with the internal origin, project base point and
                // survey point.
                getAllBasePoints(doc, ref options.coords);
                // The web-only fields are sent only when a token URL exists; for example, the 20M
                // choice gives max_level -1 and the maximum-points choice gives 3.
                if (!String.IsNullOrEmpty(bloomToken.url))
                {
                    options.url = bloomToken.url;
                    options.sas = bloomToken.sas;
                    options.revit_doc_path = doc.PathName;
                    if (radioButton20M.Checked)
                    {
                        options.max_level = -1;
                    }
                    else
                    {
                        options.max_level = 3;
                    }
                }

                var importeddatadoc = new RevitImportedDataDoc();
                // A fresh source is created each time, so a cancel from an earlier import cannot
                // cancel this one.
                cancellationTokenSource = new System.Threading.CancellationTokenSource();
                // A non-empty token url selects RevitImportWeb, and otherwise RevitImportDesktop
                // is used; both report progress through c_importProgressBar_cb and hand back an
                // imported-data document.
                if (!String.IsNullOrEmpty(bloomToken.url))
                {
                    var importer = new RevitImportWeb();
                    importer.m_progressCB = c_importProgressBar_cb;
                    await importer.btn_Import_Click(options, cancellationTokenSource);
                    importeddatadoc = importer.importedDataDoc;
                }
                else
                {
                    var importer = new RevitImportDesktop();
                    importer.m_progressCB = c_importProgressBar_cb;
                    await importer.btn_Import_Click(options, cancellationTokenSource);
                    importeddatadoc = importer.importedDataDoc;
                }

                // The counts and the native handle returned here drive both loops below.
                m_importedData = importeddatadoc.importedData;
                m_adoc = importeddatadoc.m_adoc;
                //get import data here 
                bool success = false;
                // For each index, the native call writes a path into a 1024-character buffer. A
                // return value of 0 plus an existing file creates a point cloud type with the
                // "rcp" engine and places an instance at the identity transform. Any other result
                // skips that index without an error.
                for (int iPointCloud = 0; iPointCloud < m_importedData.NumPointCloud; iPointCloud++)
                {
                    StringBuilder path_pointcloud = new StringBuilder(1024);
                    if (AdBloom_importpointcloud(m_adoc, iPointCloud, path_pointcloud, 1024) == 0)
                    {
                        string path = path_pointcloud.ToString();
                        if (System.IO.File.Exists(path))
                        {
                            // create pointcloud
                            Autodesk.Revit.DB.PointCloudType pointCloudType = Autodesk.Revit.DB.PointCloudType.Create(doc,
                                "rcp", path);
                            Autodesk.Revit.DB.PointCloudInstance pointCloudInstance =
                            Autodesk.Revit.DB.PointCloudInstance.Create(commandData.Application.ActiveUIDocument.Document, pointCloudType.Id, Transform.Identity);
                            success = true;
                        }
                    }
                }

                // Runs before the DWG loop, so that Shared placement below sees any project
                // position it sets; it changes the document, which is why it sits inside the open
                // transaction.
                setInternalOrigin(m_importedData, ref doc);
                // import dwgs anyway.
                for (int iDwg = 0; iDwg < m_importedData.NumDwg; iDwg++)
                {

                    // Uses the same 1024-character path buffer and the same return-0 convention as
                    // the point cloud loop.
                    StringBuilder path_dwg = new StringBuilder(1024);
                    if (AdBloom_importdwg(m_adoc, iDwg, path_dwg, 1024) == 0)
                    {
                        string path = path_dwg.ToString();
                        print_line(" dwg path = "+ path);
                        if (System.IO.File.Exists(path))
                        {
                            // Shared placement is tried first; Origin placement is used only as
                            // the fallback below.
                            DWGImportOptions dwgimportoptions = new DWGImportOptions();
                            dwgimportoptions.ColorMode = ImportColorMode.Inverted;
                            dwgimportoptions.Placement = ImportPlacement.Shared;
                            ElementId elemId = null;
                            // A NullReferenceException or a Revit InternalException from the
                            // shared import still counts as success. Any other exception triggers
                            // one retry with Origin placement, whose boolean result is ORed into
                            // success.
                            try
                            {
                                var result = doc.Import(path, dwgimportoptions, view3d, out elemId);
                                print_line("Shared_import result = " + result.ToString());
                                success = true;
                            }
                            catch (System.NullReferenceException ex)
                            {
                                success = true;
                                // https://forums.autodesk.com/t5/revit-api-forum/odd-importinstance-bug-nullreferenceexception-within-ad-gt/td-p/6325909
                                // the above bug means that the shared exception will cause NullReferenceException, so this is fine.
                                print_line("Shared worked but exception: " + ex.ToString());
                            }
                            catch (InternalException)
                            {
                                success = true;
                            } 
                            catch (System.Exception ex)
                            {
                                print_line("Shared didnt work: " + ex.ToString());
                                dwgimportoptions.Placement = ImportPlacement.Origin;
                                try
                                {
                                    var result = doc.Import(path, dwgimportoptions, view3d, out elemId);
                                    print_line("doc.Import = " + result.ToString());
                                    // ORing keeps a success from an earlier file, so one failing
                                    // DWG does not discard the others.
                                    success = success || result;
                                }
                                catch (System.Exception ex2)
                                {
                                    print_line("Revit Exception: " + ex2.ToString());
                                }
                            }
                        }
                        else
                        {
                            print_line("file does not exist");
                        }
                    }


                }
                // success is true when at least one point cloud or DWG was placed.
                if (success)
                {
                    idStatusMessageValue.Text = "Successfully imported data. Close this option box to view it.";
                    idStatusMessageValue.ForeColor
                       = System.Drawing.Color.FromArgb(0x00, 0x00, 0x00);
                }
                else
                {
                    idStatusMessageValue.Text = "CloudEngine did not send any data";
                    idStatusMessageValue.ForeColor
                        = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);
                }
                // Ends the native import only after every index has been fetched through m_adoc.
                AdBloomRevNav_importend(m_adoc);
                m_adoc = System.IntPtr.Zero; // ended: the catch must not end it again
                progressBar1.Visible = false;
                // For example, with zero point clouds and zero DWGs success stays false, and the
                // rollback also undoes any position setInternalOrigin applied. The ?. makes both
                // calls no-ops once Cancel_Click has already cleared tx.
                if (success)
                {
                    tx?.Commit(); // to import into an actual document
                }
                else
                {
                    tx?.RollBack(); // rollback the imports
                }
                // Cleared so that the next import creates a new transaction.
                tx = null;
            }
            catch (System.Exception ex)
            {
                AdBloomRevNav_importend(m_adoc);
                tx?.RollBack(); // rollback the imports
                tx = null;
                idStatusMessageValue.Text = "CloudEngine did not send any data";
                idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);

                print_line("Revit Exception: " + ex.ToString());
                return;
            }
        }


        /// <summary>
        /// Progress callback. It parses JSON with IncludeFields because the data type is read
        /// through public fields. It clamps the value because ProgressBar.Value throws outside
        /// 0–100; for example, 130 becomes 100 and -5 becomes 0. Refresh forces an immediate
        /// repaint, and a non-empty message replaces the status text.
        /// </summary>
        void c_importProgressBar_cb(string serializedProgressData)
        {
            var options = new System.Text.Json.JsonSerializerOptions
            {
                IncludeFields = true, // default is false
            };

            AdBloomProgressData data = System.Text.Json.JsonSerializer.Deserialize<AdBloomProgressData>(serializedProgressData, options);

            progressBar1.Visible = true;
            if (data.progress0_100 < 0)
            {
                data.progress0_100 = 0;
            }
            
            if (data.progress0_100 > 100)
            {
                data.progress0_100 = 100;
            }
            progressBar1.Value = data.progress0_100;
            progressBar1.Refresh();
            if (!String.IsNullOrEmpty(data.message))
            {
                idStatusMessageValue.Text = data.message;
                idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0x00, 0x00, 0x00);
                idStatusMessageValue.Refresh();
            }
        }

        /// <summary>
        /// Cancels the token if an import created one, asks the native side to cancel, then rolls
        /// back and clears tx; the import handler's later tx?. calls then do nothing.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            AdBloomRevNav_cancelImport();
            idStatusMessageValue.Text = "Import cancelled";
            idStatusMessageValue.ForeColor
                = System.Drawing.Color.FromArgb(0x00, 0x00, 0x00);
            progressBar1.Visible = false;
            if (tx != null)
            {
                tx.RollBack(); // rollback the imports
                tx = null;
            }
        }

        /// <summary>
        /// Export handler. It needs an open document and a 3D active view, and it runs in its own
        /// transaction that is rolled back at the end rather than committed.
        /// </summary>
        private void btn_Export_Click(object sender, EventArgs e)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            if (doc == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "No open Document");
                return;
            }

            Autodesk.Revit.DB.View3D view3d = doc.ActiveView as Autodesk.Revit.DB.View3D;
            if (view3d == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "Please run this command in a 3D view");
                return;
            }

            Transaction tx = new Transaction(doc, "BloomConnect"); // the export's own: an import may hold this.tx
            try
            {
                tx.Start();

                // get all scope boxes.
                IList<Element> scopeBoxes = new FilteredElementCollector(doc, view3d.Id).OfCategory(BuiltInCategory.OST_VolumeOfInterest).WhereElementIsNotElementType().ToElements();

                bool cropped = view3d.IsSectionBoxActive;

                string activeview_name = view3d.Name;

                // The IFC export is IFC2x3, limited to the elements of the active view.
                var options = new IFCExportOptions();
                options.FileVersion = IFCVersion.IFC2x3;
                options.FilterViewId = doc.ActiveView.Id;
                string pathname = doc.PathName;
                String filename = Path.GetFileNameWithoutExtension(pathname);

                var fp = Path.GetTempFileName();
                File.Delete(fp); // only its unique name is used
                // For example, tmp1A2B.tmp becomes tmp1A2B.ifc; its folder and base name go to
                // doc.Export, and the full path goes to the native side as mesh_filename.
                fp = Path.ChangeExtension(fp, ".ifc");

                // The file is named after the temporary file, not the document; the document's own
                // name travels separately as doc_name.
                String sanitized_filename = Path.GetFileNameWithoutExtension(fp);
                bool exportResult = doc.Export(Path.GetDirectoryName(fp), sanitized_filename, options);
                if (exportResult)
                {
                    GRevitExportToBloom param = new GRevitExportToBloom(1);
                    param.doc_name = filename;
                    param.mesh_filename = fp;

                    // The shared-coordinate position of the internal origin (XYZ.Zero) gives the
                    // angle, elevation and offsets sent with the mesh.
                    var pp_internalOrigin = doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
                    param.angle = pp_internalOrigin.Angle;
                    param.elevation = pp_internalOrigin.Elevation;
                    param.northsouth = pp_internalOrigin.NorthSouth;
                    param.eastwest = pp_internalOrigin.EastWest;

                    getAllBasePoints(doc, ref param.coords);

                    // Always equals scopeBoxesList.Count, and it is sent as num_scopebox alongside
                    // the array.
                    int numScopeboxes = 0;
                    List<RevitScopeBox2> scopeBoxesList = new List<RevitScopeBox2>();

                    foreach (var scopeBox in scopeBoxes)
                    {
                        var bounds = new RevitScopeBox2(); // this is a struct type, not a reference type.
                        bounds.set(scopeBox);

                        bounds.name = scopeBox.Name; // Volume name
                        scopeBoxesList.Add(bounds);
                        numScopeboxes++;
                    }
                    // num_sectionbox becomes 1 only when the view's section box is active;
                    // otherwise the box is filled from an empty BoundingBoxXYZ and the count stays
                    // 0.
                    param.num_sectionbox = 0;
                    BoundingBoxXYZ sectionBoxBounds = new BoundingBoxXYZ();
                    RevitSectionBox box = new RevitSectionBox();
                    if (cropped)
                    {
                        sectionBoxBounds = view3d.GetSectionBox();
                        box.name = activeview_name;
                        param.num_sectionbox = 1;
                    }

                    box.set(sectionBoxBounds);
                    param.sectionBox = box;

                    param.num_scopebox = numScopeboxes;
                    AdBloom_export_to_bloomce_REVIT3(param, scopeBoxesList.ToArray()); //also sends filename to bloom

                }
            }
            catch (System.Exception ex)
            {
                print_line("Revit Export Exception: " + ex.ToString());
                idStatusMessageValue.Text = "Export failed: " + ex.Message;
                idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);
            }
            // Rolls back whether the export succeeded or failed, as long as Start ran.
            if (tx.HasStarted())
            {
                tx.RollBack();
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void CYREVEXENGINEMGR_Load(object sender, EventArgs e)
        {

        }

        private void gb_Import_Enter(object sender, EventArgs e)
        {

        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Desktop radio changed, so the button states and status text are recomputed.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            update_ui();
        }

        private void label2_Click_1(object sender, EventArgs e)
        {

        }

        private void gb_Export_Enter(object sender, EventArgs e)
        {

        }

        private void Lb_Export_Click(object sender, EventArgs e)
        {

        }

        private void progressBar1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Any edit switches to the browser source and enables Import, then parses the trimmed text
        /// as JSON. Empty or non-JSON text, such as a bare URL, makes Deserialize throw and lands
        /// in the catch. A token whose url is not an absolute URI fails the next check. Both cases
        /// show an error and reset the token.
        /// </summary>
        private void richTextBoxURL_TextChanged(object sender, EventArgs e)
        {
            this.radioButtonBrowser.Checked = true;
            this.radioButtonDesktop.Checked = false;
            this.btn_Import.Enabled = true;
            string str = richTextBoxURL.Text;
            str = str.Trim();
            try
            {
                var options = new System.Text.Json.JsonSerializerOptions
                {
                    IncludeFields = true, // default is false
                };

                bloomToken = System.Text.Json.JsonSerializer.Deserialize<AdBloomWebToken>(str, options);

                if (!System.Uri.IsWellFormedUriString(bloomToken.url, UriKind.Absolute))
                {
                    this.idStatusMessageValue.Text = "Error: Please use a URL such as https://pointscan.example/<ProjectPath>";
                    this.idStatusMessageValue.ForeColor
                        = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);
                    bloomToken.Reset();
                }
            }
            catch
            {
                this.idStatusMessageValue.Text = "Error: Please paste a valid token from a site or subdomain of https://pointscan.example";
                this.idStatusMessageValue.ForeColor
                    = System.Drawing.Color.FromArgb(0xdc, 0x00, 0x00);
                bloomToken.Reset();
            }

        }

        /// <summary>
        /// Browser radio changed, so the button states are recomputed; any error text already in
        /// the label is kept by update_ui.
        /// </summary>
        private void radioButtonBrowser_CheckedChanged(object sender, EventArgs e)
        {

            update_ui();

        }

        private void button_activate_Click(object sender, System.EventArgs e)
        {

        }

        private void button_refresh_Click(object sender, System.EventArgs e)
        {

        }

        private void textBox_license_TextChanged(object sender, System.EventArgs e)
        {

        }

        private void button_settings_Click(object sender, System.EventArgs e)
        {

        }

        private void flowLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void gb_license_Enter(object sender, System.EventArgs e)
        {

        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {

        }

        private void label1_Click_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens new_link unless an important version exists, in which case new_important_link is
        /// opened. UseShellExecute is set to true so the link opens through the shell's default
        /// handler.
        /// </summary>
        private void idDownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.idDownloadLink.LinkVisited = true;
            if (String.IsNullOrEmpty(versioning.new_important_version))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(versioning.new_link) { UseShellExecute = true });
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(versioning.new_important_link) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unregisters both native callbacks before the controls are disposed, so the native
            // side no longer calls handlers that write to them.
            AdBloom_reset_chat_member_joined_cb();
            AdBloom_set_bloom_status_cb(null);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top-down FlowLayoutPanel stacks the import, export, status, version
        /// and license groups. The two source radios, the URL box and the buttons are wired to the
        /// handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CYREVEXENGINEMGR));
            this.gb_Import = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonMaxPts = new System.Windows.Forms.RadioButton();
            this.radioButton20M = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.richTextBoxURL = new System.Windows.Forms.RichTextBox();
            this.labelRadioBrowser = new System.Windows.Forms.Label();
            this.radioButtonBrowser = new System.Windows.Forms.RadioButton();
            this.radioButtonDesktop = new System.Windows.Forms.RadioButton();
            this.btn_Import = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.gb_Export = new System.Windows.Forms.GroupBox();
            this.btn_Export = new System.Windows.Forms.Button();
            this.LabelExport = new System.Windows.Forms.Label();
            this.idStatusMessageValue = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.gb_status = new System.Windows.Forms.GroupBox();
            this.button_settings = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.gb_version = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.idDownloadLink = new System.Windows.Forms.LinkLabel();
            this.idNewVersion = new System.Windows.Forms.Label();
            this.idCurrentVersionValue = new System.Windows.Forms.Label();
            this.idCurrentVersion = new System.Windows.Forms.Label();
            this.gb_license = new System.Windows.Forms.GroupBox();
            this.button_refresh = new System.Windows.Forms.Button();
            this.button_activate = new System.Windows.Forms.Button();
            this.textBox_license = new System.Windows.Forms.TextBox();
            this.label_license = new System.Windows.Forms.Label();
            this.gb_Import.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.gb_Export.SuspendLayout();
            this.gb_status.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.gb_version.SuspendLayout();
            this.gb_license.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_Import
            // 
            this.gb_Import.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gb_Import.Controls.Add(this.groupBox1);
            this.gb_Import.Controls.Add(this.pictureBox1);
            this.gb_Import.Controls.Add(this.pictureBox2);
            this.gb_Import.Controls.Add(this.richTextBoxURL);
            this.gb_Import.Controls.Add(this.labelRadioBrowser);
            this.gb_Import.Controls.Add(this.radioButtonBrowser);
            this.gb_Import.Controls.Add(this.radioButtonDesktop);
            this.gb_Import.Controls.Add(this.btn_Import);
            this.gb_Import.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_Import.Location = new System.Drawing.Point(4, 5);
            this.gb_Import.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gb_Import.Name = "gb_Import";
            this.gb_Import.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gb_Import.Size = new System.Drawing.Size(694, 504);
            this.gb_Import.TabIndex = 0;
            this.gb_Import.TabStop = false;
            this.gb_Import.Text = "Import Data";
            this.gb_Import.Enter += new System.EventHandler(this.gb_Import_Enter);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonMaxPts);
            this.groupBox1.Controls.Add(this.radioButton20M);
            this.groupBox1.Location = new System.Drawing.Point(49, 150);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(349, 86);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            // 
            // radioButtonMaxPts
            // 
            this.radioButtonMaxPts.AutoSize = true;
            this.radioButtonMaxPts.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonMaxPts.Location = new System.Drawing.Point(7, 56);
            this.radioButtonMaxPts.Name = "radioButtonMaxPts";
            this.radioButtonMaxPts.Size = new System.Drawing.Size(341, 29);
            this.radioButtonMaxPts.TabIndex = 1;
            this.radioButtonMaxPts.TabStop = true;
            this.radioButtonMaxPts.Text = "Load the maximum points available";
            this.radioButtonMaxPts.UseVisualStyleBackColor = true;
            // 
            // radioButton20M
            // 
            this.radioButton20M.AutoSize = true;
            this.radioButton20M.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButton20M.Location = new System.Drawing.Point(7, 18);
            this.radioButton20M.Name = "radioButton20M";
            this.radioButton20M.Size = new System.Drawing.Size(308, 29);
            this.radioButton20M.TabIndex = 0;
            this.radioButton20M.TabStop = true;
            this.radioButton20M.Text = "Load a maximum of 20M points";
            this.radioButton20M.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(605, 25);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(74, 77);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(404, 143);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(275, 202);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 12;
            this.pictureBox2.TabStop = false;
            // 
            // richTextBoxURL
            // 
            this.richTextBoxURL.AcceptsTab = true;
            this.richTextBoxURL.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBoxURL.Location = new System.Drawing.Point(49, 257);
            this.richTextBoxURL.Name = "richTextBoxURL";
            this.richTextBoxURL.Size = new System.Drawing.Size(330, 88);
            this.richTextBoxURL.TabIndex = 11;
            this.richTextBoxURL.Text = "";
            this.richTextBoxURL.WordWrap = false;
            this.richTextBoxURL.TextChanged += new System.EventHandler(this.richTextBoxURL_TextChanged);
            // 
            // labelRadioBrowser
            // 
            this.labelRadioBrowser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRadioBrowser.Location = new System.Drawing.Point(399, 346);
            this.labelRadioBrowser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRadioBrowser.Name = "labelRadioBrowser";
            this.labelRadioBrowser.Size = new System.Drawing.Size(280, 141);
            this.labelRadioBrowser.TabIndex = 10;
            this.labelRadioBrowser.Text = "To import pointcloud from pointscan.example, click the RCP button and paste in the text box on left. Then press Import button.";
            this.labelRadioBrowser.Click += new System.EventHandler(this.label2_Click_1);
            // 
            // radioButtonBrowser
            // 
            this.radioButtonBrowser.AutoSize = true;
            this.radioButtonBrowser.Location = new System.Drawing.Point(19, 124);
            this.radioButtonBrowser.Name = "radioButtonBrowser";
            this.radioButtonBrowser.Size = new System.Drawing.Size(242, 29);
            this.radioButtonBrowser.TabIndex = 8;
            this.radioButtonBrowser.TabStop = true;
            this.radioButtonBrowser.Text = "from the web browser";
            this.radioButtonBrowser.UseVisualStyleBackColor = false;
            this.radioButtonBrowser.CheckedChanged += new System.EventHandler(this.radioButtonBrowser_CheckedChanged);
            // 
            // radioButtonDesktop
            // 
            this.radioButtonDesktop.AutoSize = true;
            this.radioButtonDesktop.ForeColor = System.Drawing.Color.Black;
            this.radioButtonDesktop.Location = new System.Drawing.Point(19, 52);
            this.radioButtonDesktop.Name = "radioButtonDesktop";
            this.radioButtonDesktop.Size = new System.Drawing.Size(299, 29);
            this.radioButtonDesktop.TabIndex = 7;
            this.radioButtonDesktop.TabStop = true;
            this.radioButtonDesktop.Text = "from BloomCE desktop app";
            this.radioButtonDesktop.UseVisualStyleBackColor = false;
            this.radioButtonDesktop.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // btn_Import
            // 
            this.btn_Import.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Import.Location = new System.Drawing.Point(16, 425);
            this.btn_Import.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btn_Import.Name = "btn_Import";
            this.btn_Import.Size = new System.Drawing.Size(159, 60);
            this.btn_Import.TabIndex = 4;
            this.btn_Import.Text = "Import";
            this.btn_Import.UseVisualStyleBackColor = true;
            this.btn_Import.Click += new System.EventHandler(this.btn_Import_Click);
            // 
            // Cancel
            // 
            this.Cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Cancel.Location = new System.Drawing.Point(19, 67);
            this.Cancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(162, 57);
            this.Cancel.TabIndex = 5;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // gb_Export
            // 
            this.gb_Export.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gb_Export.Controls.Add(this.btn_Export);
            this.gb_Export.Controls.Add(this.LabelExport);
            this.gb_Export.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_Export.Location = new System.Drawing.Point(4, 519);
            this.gb_Export.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gb_Export.Name = "gb_Export";
            this.gb_Export.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gb_Export.Size = new System.Drawing.Size(694, 169);
            this.gb_Export.TabIndex = 1;
            this.gb_Export.TabStop = false;
            this.gb_Export.Text = "Export to BloomCE desktop app";
            this.gb_Export.Enter += new System.EventHandler(this.gb_Export_Enter);
            // 
            // btn_Export
            // 
            this.btn_Export.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Export.Location = new System.Drawing.Point(17, 93);
            this.btn_Export.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btn_Export.Name = "btn_Export";
            this.btn_Export.Size = new System.Drawing.Size(164, 60);
            this.btn_Export.TabIndex = 3;
            this.btn_Export.Text = "Export";
            this.btn_Export.UseVisualStyleBackColor = true;
            this.btn_Export.Click += new System.EventHandler(this.btn_Export_Click);
            // 
            // LabelExport
            // 
            this.LabelExport.AutoSize = true;
            this.LabelExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelExport.Location = new System.Drawing.Point(18, 46);
            this.LabelExport.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LabelExport.Name = "LabelExport";
            this.LabelExport.Size = new System.Drawing.Size(625, 20);
            this.LabelExport.TabIndex = 0;
            this.LabelExport.Text = "Export the current 3D view to your BloomCE desktop app using the Shared Coordinates";
            this.LabelExport.Click += new System.EventHandler(this.Lb_Export_Click);
            // 
            // idStatusMessageValue
            // 
            this.idStatusMessageValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.idStatusMessageValue.Location = new System.Drawing.Point(205, 25);
            this.idStatusMessageValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.idStatusMessageValue.Name = "idStatusMessageValue";
            this.idStatusMessageValue.Size = new System.Drawing.Size(419, 66);
            this.idStatusMessageValue.TabIndex = 4;
            this.idStatusMessageValue.Text = "BloomCE communication status. This can be made a very very very very long string. So that we can test the layout";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(211, 95);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(423, 16);
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Click += new System.EventHandler(this.progressBar1_Click);
            // 
            // gb_status
            // 
            this.gb_status.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gb_status.Controls.Add(this.button_settings);
            this.gb_status.Controls.Add(this.progressBar1);
            this.gb_status.Controls.Add(this.Cancel);
            this.gb_status.Controls.Add(this.idStatusMessageValue);
            this.gb_status.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_status.Location = new System.Drawing.Point(3, 696);
            this.gb_status.Name = "gb_status";
            this.gb_status.Size = new System.Drawing.Size(695, 143);
            this.gb_status.TabIndex = 7;
            this.gb_status.TabStop = false;
            this.gb_status.Text = "Status";
            // 
            // button_settings
            // 
            this.button_settings.Image = ((System.Drawing.Image)(resources.GetObject("button_settings.Image")));
            this.button_settings.Location = new System.Drawing.Point(643, 14);
            this.button_settings.Name = "button_settings";
            this.button_settings.Size = new System.Drawing.Size(37, 39);
            this.button_settings.TabIndex = 7;
            this.button_settings.UseVisualStyleBackColor = true;
            this.button_settings.Visible = false;
            this.button_settings.Click += new System.EventHandler(this.button_settings_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.gb_Import);
            this.flowLayoutPanel1.Controls.Add(this.gb_Export);
            this.flowLayoutPanel1.Controls.Add(this.gb_status);
            this.flowLayoutPanel1.Controls.Add(this.gb_version);
            this.flowLayoutPanel1.Controls.Add(this.gb_license);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(1, 2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(702, 1257);
            this.flowLayoutPanel1.TabIndex = 8;
            this.flowLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.flowLayoutPanel1_Paint);
            // 
            // gb_version
            // 
            this.gb_version.BackColor = System.Drawing.SystemColors.Window;
            this.gb_version.Controls.Add(this.label1);
            this.gb_version.Controls.Add(this.idDownloadLink);
            this.gb_version.Controls.Add(this.idNewVersion);
            this.gb_version.Controls.Add(this.idCurrentVersionValue);
            this.gb_version.Controls.Add(this.idCurrentVersion);
            this.gb_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_version.Location = new System.Drawing.Point(3, 845);
            this.gb_version.Name = "gb_version";
            this.gb_version.Size = new System.Drawing.Size(695, 173);
            this.gb_version.TabIndex = 7;
            this.gb_version.TabStop = false;
            this.gb_version.Text = "Version update";
            this.gb_version.Enter += new System.EventHandler(this.groupBox2_Enter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(52, 128);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(479, 25);
            this.label1.TabIndex = 4;
            this.label1.Text = "Check download folder of your browser for the installer";
            // 
            // idDownloadLink
            // 
            this.idDownloadLink.AutoSize = true;
            this.idDownloadLink.Location = new System.Drawing.Point(311, 86);
            this.idDownloadLink.Name = "idDownloadLink";
            this.idDownloadLink.Size = new System.Drawing.Size(114, 25);
            this.idDownloadLink.TabIndex = 3;
            this.idDownloadLink.TabStop = true;
            this.idDownloadLink.Text = "4.0.0.2345";
            this.idDownloadLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.idDownloadLink_LinkClicked);
            // 
            // idNewVersion
            // 
            this.idNewVersion.AutoSize = true;
            this.idNewVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.idNewVersion.Location = new System.Drawing.Point(50, 86);
            this.idNewVersion.Name = "idNewVersion";
            this.idNewVersion.Size = new System.Drawing.Size(208, 25);
            this.idNewVersion.TabIndex = 2;
            this.idNewVersion.Text = "Download new version";
            this.idNewVersion.Click += new System.EventHandler(this.label1_Click_1);
            // 
            // idCurrentVersionValue
            // 
            this.idCurrentVersionValue.AutoSize = true;
            this.idCurrentVersionValue.Location = new System.Drawing.Point(312, 44);
            this.idCurrentVersionValue.Name = "idCurrentVersionValue";
            this.idCurrentVersionValue.Size = new System.Drawing.Size(114, 25);
            this.idCurrentVersionValue.TabIndex = 1;
            this.idCurrentVersionValue.Text = "4.0.0.1234";
            // 
            // idCurrentVersion
            // 
            this.idCurrentVersion.AutoSize = true;
            this.idCurrentVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.idCurrentVersion.Location = new System.Drawing.Point(50, 44);
            this.idCurrentVersion.Name = "idCurrentVersion";
            this.idCurrentVersion.Size = new System.Drawing.Size(223, 25);
            this.idCurrentVersion.TabIndex = 0;
            this.idCurrentVersion.Text = "Current software version";
            // 
            // gb_license
            // 
            this.gb_license.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gb_license.Controls.Add(this.button_refresh);
            this.gb_license.Controls.Add(this.button_activate);
            this.gb_license.Controls.Add(this.textBox_license);
            this.gb_license.Controls.Add(this.label_license);
            this.gb_license.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_license.Location = new System.Drawing.Point(3, 1024);
            this.gb_license.Name = "gb_license";
            this.gb_license.Size = new System.Drawing.Size(695, 230);
            this.gb_license.TabIndex = 8;
            this.gb_license.TabStop = false;
            this.gb_license.Text = "Set License";
            this.gb_license.Enter += new System.EventHandler(this.gb_license_Enter);
            // 
            // button_refresh
            // 
            this.button_refresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_refresh.Location = new System.Drawing.Point(189, 144);
            this.button_refresh.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.button_refresh.Name = "button_refresh";
            this.button_refresh.Size = new System.Drawing.Size(159, 60);
            this.button_refresh.TabIndex = 6;
            this.button_refresh.Text = "REFRESH";
            this.button_refresh.UseVisualStyleBackColor = true;
            this.button_refresh.Click += new System.EventHandler(this.button_refresh_Click);
            // 
            // button_activate
            // 
            this.button_activate.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_activate.Location = new System.Drawing.Point(22, 144);
            this.button_activate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.button_activate.Name = "button_activate";
            this.button_activate.Size = new System.Drawing.Size(159, 60);
            this.button_activate.TabIndex = 5;
            this.button_activate.Text = "ACTIVATE";
            this.button_activate.UseVisualStyleBackColor = true;
            this.button_activate.Click += new System.EventHandler(this.button_activate_Click);
            // 
            // textBox_license
            // 
            this.textBox_license.Location = new System.Drawing.Point(20, 72);
            this.textBox_license.Name = "textBox_license";
            this.textBox_license.Size = new System.Drawing.Size(660, 30);
            this.textBox_license.TabIndex = 1;
            this.textBox_license.TextChanged += new System.EventHandler(this.textBox_license_TextChanged);
            // 
            // label_license
            // 
            this.label_license.AutoSize = true;
            this.label_license.Location = new System.Drawing.Point(14, 44);
            this.label_license.Name = "label_license";
            this.label_license.Size = new System.Drawing.Size(245, 25);
            this.label_license.TabIndex = 0;
            this.label_license.Text = "Enter license string here";
            // 
            // CYREVEXENGINEMGR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(703, 1020);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "CYREVEXENGINEMGR";
            this.ShowIcon = false;
            this.Text = "Direct Connect to CYREVEX ENGINE";
            this.Load += new System.EventHandler(this.CYREVEXENGINEMGR_Load);
            this.gb_Import.ResumeLayout(false);
            this.gb_Import.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.gb_Export.ResumeLayout(false);
            this.gb_Export.PerformLayout();
            this.gb_status.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.gb_version.ResumeLayout(false);
            this.gb_version.PerformLayout();
            this.gb_license.ResumeLayout(false);
            this.gb_license.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fills the caller's RevitCoords in place through ref: the internal origin's shared
        /// position and angle, then the project base point and survey point, each in both internal
        /// and shared positions, in Revit's internal feet. Each group sits in its own try, so a
        /// failure is logged and the remaining steps still run.
        /// </summary>
        public void getAllBasePoints(Document doc, ref RevitCoords param)
        {
            foreach (Element element in new FilteredElementCollector(doc).OfClass(typeof(BasePoint)))
            {
                BasePoint basePoint = element as BasePoint;
                // Shared base points are only logged; they are not written to param.
                if (basePoint.IsShared)
                {
                    double x = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble();
                    double y = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble();
                    double z = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
                    print_line("SurveyBasePoint odd code = " + x.ToString() + ", " + y.ToString() + ", " + z.ToString());
                }
            }

            ProjectLocation projectLocation = doc.ActiveProjectLocation;
            if (projectLocation == null)
            {
                print_line("project lcation is null");
            }
            // Gives the shared-coordinate east-west, north-south, elevation and angle of the
            // internal origin.
            ProjectPosition pp_internalOrigin = projectLocation.GetProjectPosition(XYZ.Zero);
            if (pp_internalOrigin == null)
            {
                print_line("pp_internalOrigia is null");
            }
            try
            {
                param.projectZeroPoint_feet[0] = pp_internalOrigin.EastWest;
                param.projectZeroPoint_feet[1] = pp_internalOrigin.NorthSouth;
                param.projectZeroPoint_feet[2] = pp_internalOrigin.Elevation;
                param.angle = pp_internalOrigin.Angle;
                print_line("Internal Origin = " + pp_internalOrigin.EastWest.ToString() + ", " + pp_internalOrigin.NorthSouth.ToString() + ", " + pp_internalOrigin.Elevation.ToString());
                // Converts the angle from radians to degrees for the log; for example, π/2 is
                // logged as 90.
                print_line("IO angle = " + (pp_internalOrigin.Angle * (180.0 / Math.PI)).ToString());
            }
            catch (System.Exception ex)
            {
                print_line(ex.ToString());
            }

            projectLocation.GetSiteLocation();
            // Position holds internal coordinates and SharedPosition holds shared ones; both are
            // copied into param below.
            BasePoint projectBasePoint = BasePoint.GetProjectBasePoint(doc);
            BasePoint surveyPoint = BasePoint.GetSurveyPoint(doc);
            print_line("ProjectBasePoint = " + projectBasePoint.Position.X.ToString() + ", " + projectBasePoint.Position.Y.ToString() + ", " + projectBasePoint.Position.Z.ToString());
            print_line("SurveyBasePoint = " + surveyPoint.Position.X.ToString() + ", " + surveyPoint.Position.Y.ToString() + ", " + surveyPoint.Position.Z.ToString());
            print_line("ProjectBasePointSharedLarge = " + projectBasePoint.SharedPosition.X.ToString() + ", " + projectBasePoint.SharedPosition.Y.ToString() + ", " + projectBasePoint.SharedPosition.Z.ToString());
            print_line("SurveyBasePointSharedLarge = " + surveyPoint.SharedPosition.X.ToString() + ", " + surveyPoint.SharedPosition.Y.ToString() + ", " + surveyPoint.SharedPosition.Z.ToString());
            try
            {
                param.projectBasePoint_feet[0] = projectBasePoint.Position.X;
                param.projectBasePoint_feet[1] = projectBasePoint.Position.Y;
                param.projectBasePoint_feet[2] = projectBasePoint.Position.Z;
                param.projectBasePointShared_feet[0] = projectBasePoint.SharedPosition.X;
                param.projectBasePointShared_feet[1] = projectBasePoint.SharedPosition.Y;
                param.projectBasePointShared_feet[2] = projectBasePoint.SharedPosition.Z;
                param.surveyBasePoint_feet[0] = surveyPoint.Position.X;
                param.surveyBasePoint_feet[1] = surveyPoint.Position.Y;
                param.surveyBasePoint_feet[2] = surveyPoint.Position.Z;
                param.surveyBasePointShared_feet[0] = surveyPoint.SharedPosition.X;
                param.surveyBasePointShared_feet[1] = surveyPoint.SharedPosition.Y;
                param.surveyBasePointShared_feet[2] = surveyPoint.SharedPosition.Z;
            }
            catch (System.Exception ex)
            {
                print_line(ex.ToString());
            }
        }

        /// <summary>
        /// Adopts the imported position only when the document's internal origin sits at shared
        /// (0,0) and the imported one does not; for example, a document at (0,0) with data at
        /// (1000,2000) takes the data's values. A document at (100,0) with data at (100000,0)
        /// differs by more than 52800 and returns false with no change. A document at (100,0) with
        /// data at (200,0) returns true and leaves the document unchanged.
        /// </summary>
        private bool setInternalOrigin(RevitImportedData data, ref Document doc)
        {
            ProjectPosition position = doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
            // more than 10 miles (in feet) apart
            if (Math.Abs(position.EastWest - data.eastwest) > 52800.0 || Math.Abs(position.NorthSouth - data.northSouth) > 52800.0)
            {
                if (position.EastWest != 0.0 || position.NorthSouth != 0.0)
                {
                    return false;
                }
            }
            if (position.EastWest == 0.0 && position.NorthSouth == 0.0)
            {
                if (data.eastwest != 0.0 || data.northSouth != 0.0)
                {
                    position.EastWest = data.eastwest;
                    position.NorthSouth = data.northSouth;
                    position.Elevation = data.elevation;
                    position.Angle = data.angle;
                    // Writing the project position changes the document, so it needs the
                    // transaction opened by btn_Import_Click.
                    doc.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, position);
                }
            }
            return true;
        }
    }

}
