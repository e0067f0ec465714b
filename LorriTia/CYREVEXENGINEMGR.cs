/*
 * Hosts a Windows Forms dialog inside Revit that moves data between the open document and a peer
 * reached through the native AdBloom.dll library. Import builds a RevitImportOptions from the
 * document's coordinates and an optional pasted web token, then awaits a web or desktop importer.
 * It then asks the native side for point-cloud and DWG file paths by index and places them inside
 * one transaction held in the shared tx field, which Cancel_Click may roll back while the import
 * is awaiting. Export writes the active 3D view to a temporary IFC file and passes its path, the
 * project position, base points, scope boxes and section box to the native export call. A
 * two-second timer and a native status callback keep the status label and buttons current, and
 * Dispose detaches the native callbacks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Web.Script.Serialization;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Threading;

namespace DrariDor
{
    /// <summary>
    /// A form whose fields carry import state across awaits: m_adoc is the native handle of the
    /// current import, tx its transaction and cancellationTokenSource its cancel signal.
    /// </summary>
    public class CYREVEXENGINEMGR : System.Windows.Forms.Form
    {
        /// <summary>
        /// Revit command context; each button handler reads the active document through it at click
        /// time, so the document used is whichever one is active then.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData commandData;

        /// <summary>
        /// Cached answer to whether the native library lists the desktop peer as a member. The
        /// constructor sets it, the timer updates it only on change, and update_ui and the import
        /// guard read it.
        /// </summary>
        bool IsBloomAvailable = false;
     /// <summary>
     /// Web token parsed from the pasted text. A non-empty url selects the web importer in
     /// btn_Import_Click, and Reset returns it to the empty state that selects the desktop
     /// importer.
     /// </summary>
     private AdBloomWebToken bloomToken;

        /// <summary>
        /// Replaced at the start of each import and handed to the importer; Cancel_Click signals it
        /// only when it is not null.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = null;

        /// <summary>
        /// Static, so it must be filled before the form is built: the constructor picks the version
        /// to show from it and the download link picks the link to open from it.
        /// </summary>
        static public AdBloomVersioning versioning;
        /// <summary>
        /// Native handle of the current import, zero when none is active. Helper_KeepGoing treats
        /// zero as still waiting, and btn_Import_Click passes it to every per-item native call and
        /// to AdBloomRevNav_importend.
        /// </summary>
        public System.IntPtr m_adoc = System.IntPtr.Zero;

        /// <summary>
        /// Results received from the importer. NumPointCloud and NumDwg bound the per-index native
        /// loops, and its east/west, north/south, elevation and angle feed setInternalOrigin.
        /// </summary>
        private RevitImportedData m_importedData = default(RevitImportedData);

        bool m_userPressedCancel = false;
        /// <summary>
        /// Import transaction shared with Cancel_Click, which may roll it back and set it to null
        /// while the import is awaiting; the import's later null-conditional calls then do nothing.
        /// </summary>
        Autodesk.Revit.DB.Transaction tx = null;

        /// <summary>
        /// Ticks every 2000 ms on the UI thread to poll peer availability; the FormClosed handler
        /// stops it.
        /// </summary>
        private System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// All three flags start true and reach the importer as 1 through Convert.ToInt32.
        /// </summary>
        private bool IsDwg = true;
        private bool IsFittedCylinders = true;
        private bool IsPointCloud = true;


        /// <summary>
        /// Native callback shapes; a delegate passed to a setter must stay referenced on the
        /// managed side for as long as the native library may call it.
        /// </summary>
        private delegate void C_ImportStart_CB(System.IntPtr adoc, int nPlane, int nCyl, int nPointCloud);

        //Bloom dll
        //extern C void AdBloomRevNav_set_importstart_cb(c_importstart_cb_t _c_importstart_cb);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_set_importstart_cb", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloomRevNav_set_importstart_cb([MarshalAs(UnmanagedType.FunctionPtr)]C_ImportStart_CB _c_importstart_cb);


        //extern C void AdBloomRevNav_set_cb(c_importFinishRevNav_cb_t _c_importFinishRevNav_cb, c_AdProgressData_cb_t _C_AdProgressData_CB);
        private delegate void C_ImportFinishRevNav_CB(System.IntPtr adoc, string serializedImportOptions);
        /// <summary>
        /// Receives progress as a JSON string; c_importProgressBar_cb has this shape and is handed
        /// to both importers.
        /// </summary>
        private delegate void C_AdProgressData_CB(string serializedProgressData);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_set_cb", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloomRevNav_set_cb([MarshalAs(UnmanagedType.FunctionPtr)]C_ImportFinishRevNav_CB _c_importFinishRevNav_cb, [MarshalAs(UnmanagedType.FunctionPtr)]C_AdProgressData_CB _C_AdProgressData_CB);


        private delegate void C_ChatMemberJoined_CB(String chat_member, int joined);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_set_chat_member_joined_cb", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloomRevNav_set_chat_member_joined_cb([MarshalAs(UnmanagedType.FunctionPtr)]C_ChatMemberJoined_CB _c_chat_member_joined_cb);

        private delegate void C_BloomStatus_CB(String bloom_status);
        private C_BloomStatus_CB m_bloomStatusCB; // held while the native library keeps it
     [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_set_bloom_status_cb", CallingConvention = CallingConvention.Cdecl)]
     extern static private void AdBloom_set_bloom_status_cb([MarshalAs(UnmanagedType.FunctionPtr)] C_BloomStatus_CB _c_bloom_status_cb);

     /// <summary>
     /// Sends serialized import options to the native side as an ANSI string.
     /// </summary>
     [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_tell_bloomce_request_import", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloomRevNav_tell_bloomce_request_import(string serializedImportOptions);

        /// <summary>
        /// Ends the native import for a handle; btn_Import_Click calls it on both the success path
        /// and the exception path.
        /// </summary>
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_importend", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloomRevNav_importend(System.IntPtr adoc);

        //extern C bool AdBloomRevNav_cancelImport();
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloomRevNav_cancelImport", CallingConvention = CallingConvention.Cdecl)]
        extern static private bool AdBloomRevNav_cancelImport();

        //extern C bool        AdBloom_initialize(const char* self);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_initialize", CallingConvention = CallingConvention.Cdecl)]
        extern static private bool AdBloom_initialize(string self);

        //extern C bool        AdBloom_has_member(const char* chat_member);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_has_member", CallingConvention = CallingConvention.Cdecl)]
        extern static private bool AdBloom_has_member(string chat_member);

        //extern C int AdBloom_importpointcloud(System.IntPtr adoc, int iPointCloud, char* path_pointcloud, int len);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_importpointcloud", CallingConvention = CallingConvention.Cdecl)]
        extern static private int AdBloom_importpointcloud(System.IntPtr adoc, int iPointCloud, StringBuilder path_pointcloud, int len);

        //extern C int         AdBloom_importdwg         (System.IntPtr adoc, int iDwg, char* path_dwg,              int len);
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_importdwg", CallingConvention = CallingConvention.Cdecl)]
        extern static private int AdBloom_importdwg(System.IntPtr adoc, int iDwg, StringBuilder path_dwg, int len);

        /// <summary>
        /// Passes a GCylinder by value for index iCyl and returns an int status.
        /// </summary>
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_importcylinder", CallingConvention = CallingConvention.Cdecl)]
        extern static private int AdBloom_importcylinder(System.IntPtr adoc, int iCyl, GCylinder cyl);


     //extern C void AdBloom_export_to_bloomce_REVIT3(GRevitExportToBloom param, C    RevitScopeBox2* vScopeBox)
     [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_export_to_bloomce_REVIT3", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloom_export_to_bloomce_REVIT3(GRevitExportToBloom param, [In, Out] RevitScopeBox2[] vScopeBox);

        /// <summary>
        /// Clears the chat-member callback; Dispose calls it together with clearing the status
        /// callback.
        /// </summary>
        [DllImportAttribute("AdBloom.dll", EntryPoint = "AdBloom_reset_chat_member_joined_cb", CallingConvention = CallingConvention.Cdecl)]
        extern static private void AdBloom_reset_chat_member_joined_cb();

        /// <summary>
        /// Writes one line to the native library's log; every diagnostic message in this class goes
        /// through it.
        /// </summary>
        [DllImportAttribute("AdBloom.dll", EntryPoint = "print_line", CallingConvention = CallingConvention.Cdecl)]
        extern static private void print_line(String str);

        /// <summary>
        /// AdBloom_initialize runs first so the later availability query and callback registration
        /// act on an initialized library. update_ui_bloom_status runs only after
        /// InitializeComponent because it writes to the controls.
        /// </summary>
        public CYREVEXENGINEMGR(Autodesk.Revit.UI.ExternalCommandData cData)
        {
            AdBloom_initialize("Revit");

            bloomToken.Reset();
            Helper_Reset();
            this.commandData = cData;

            InitializeComponent();
            // Cancel stays disabled until an import starts its transaction.
            Cancel.Enabled = false;

         // First availability check; the timer repeats it every two seconds afterwards.
         IsBloomAvailable = AdBloom_has_member("BloomCE");
         update_ui_bloom_status("BloomCE", (IsBloomAvailable ? 1 : 0));
         m_bloomStatusCB = bloom_status_cb;
         AdBloom_set_bloom_status_cb(m_bloomStatusCB);

         this.gb_Export.Text = "Export to " + ProdInfo.shortName;
            this.gb_Import.Text = "Import from " + ProdInfo.shortName;
            this.Text = string.Format("Direct Connect to {0}", ProdInfo.longName);

         this.pictureBox1.ImageLocation = ProdInfo.pictureBoxImage;

            radioButtonDesktop.Checked = true;
            radioButtonBrowser.Checked = false;

            radioButton20M.Checked = true;
            radioButtonMaxPts.Checked = false;

            // An important version takes precedence: with both strings set, the important one is
            // shown, matching the link idDownloadLink_LinkClicked opens.
            if (!string.IsNullOrEmpty(versioning.new_important_version))
            {
                gb_version.Visible = true;
                idCurrentVersionValue.Text = versioning.current_version;
                idDownloadLink.Text = versioning.new_important_version;
            }
            else if (!string.IsNullOrEmpty(versioning.new_version))
            {
                gb_version.Visible = true;
                idCurrentVersionValue.Text = versioning.current_version;
                idDownloadLink.Text = versioning.new_version;
            }
            else
            {
                gb_version.Visible = false;
            }

            // The license group and settings button start hidden.
            gb_license.Visible = false;
            button_settings.Visible = false;

            cancellationTokenSource = null;

            // The FormClosed handler registered below stops this timer.
            myTimer.Tick += new EventHandler(TimerEventProcessor);
            myTimer.Interval = 2000; // 2 seconds
            myTimer.Start();
            print_line("Revit Timer Event : start");

            this.FormClosed += new FormClosedEventHandler(CYREVEXENGINEMGR_FormClosed);
        }

        /// <summary>
        /// Stops the polling timer so no tick queries the native library after the form has closed.
        /// </summary>
        private void CYREVEXENGINEMGR_FormClosed(object sender, FormClosedEventArgs e)
        {
            print_line("Revit Timer Event : destroy");
            myTimer.Stop();
        }
        /// <summary>
        /// Example: if the peer was present at the last tick and is gone now, IsBloomAvailable
        /// becomes false and update_ui disables Export, and also Import when the desktop option is
        /// checked.
        /// </summary>
        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            bool available = AdBloom_has_member("BloomCE");
            if (available == IsBloomAvailable)
                return; // unchanged: keep the import's result, progress or error
            IsBloomAvailable = available;
            update_ui_bloom_status("BloomCE", (IsBloomAvailable ? 1 : 0));
        }




        ~CYREVEXENGINEMGR()
        {
        }

        /// <summary>
        /// Registered with the native library; replaces the status label text with the string it
        /// receives, overwriting any message update_ui wrote.
        /// </summary>
        void bloom_status_cb(String bloom_status)
        {
            idStatusMessageValue.Text = bloom_status;
        }

        /// <summary>
        /// Only the member name used throughout this class, with joined 1 or 0, changes
        /// IsBloomAvailable; any other name or value leaves it as is, yet update_ui still runs.
        /// </summary>
        private void update_ui_bloom_status(String chat_member, int joined)
        {
            if (chat_member == "BloomCE" && joined == 1)
            {
                this.IsBloomAvailable = true;
            }
            else if (chat_member == "BloomCE" && joined == 0)
            {
                this.IsBloomAvailable = false;
            }
            update_ui();
        }

        /// <summary>
        /// Sets button states and the status line from IsBloomAvailable and the chosen option.
        /// Export needs the peer in every case, while Import stays enabled without it under the
        /// browser option, where an existing message is kept and the token prompt appears only on
        /// an empty label.
        /// </summary>
        private void update_ui()
        {
            if (this.IsBloomAvailable)
            {
                btn_Import.Enabled = true;
                btn_Export.Enabled = true;

                idStatusMessageValue.Text = string.Format("Connection to {0} is established", ProdInfo.shortName);
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            }
            else
            {
                if (radioButtonBrowser.Checked)
                {
                    btn_Import.Enabled = true; //need to enable for web export
                    if (string.IsNullOrEmpty(idStatusMessageValue.Text))
                    {
                        idStatusMessageValue.Text = "Please paste a token from cloud engine website";
                    }
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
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
        /// True while the native library reports the desktop peer as a member.
        /// </summary>
        public bool Helper_IsValid()
        {
            return AdBloom_has_member("BloomCE");
        }

        /// <summary>
        /// True only while no import handle has been received and the peer is still present, for
        /// callers that wait on both.
        /// </summary>
        public bool Helper_KeepGoing()
        {
            return (this.m_adoc == System.IntPtr.Zero && AdBloom_has_member("BloomCE"));
        }

        /// <summary>
        /// Clears the stored import handle; the constructor calls it before any import can run.
        /// </summary>
        void Helper_Reset()
        {
            this.m_adoc = System.IntPtr.Zero;
        }


        /// <summary>
        /// The import route is chosen by bloomToken.url, not by the radio buttons: a non-empty URL
        /// uses the web importer, otherwise the desktop importer. Because this is an async event
        /// handler, the code after each await resumes on the form's UI thread.
        /// </summary>
        private async void btn_Import_Click(object sender, System.EventArgs e)
        {
            // Only the desktop option needs the peer up front; the browser option goes on without
            // it.
            if (radioButtonDesktop.Checked && !this.IsBloomAvailable)
            {
                idStatusMessageValue.Text = string.Format("Please start {0} desktop and load your project, for the desktop option", ProdInfo.shortName);
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);

                return;
            }

            Autodesk.Revit.UI.UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uiDoc.Document;

            if (doc == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "No open Document");
                return;
            }
            if (!(doc.ActiveView is Autodesk.Revit.DB.View3D))
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "Please run this command in a 3D view");
                return;
            }
            Autodesk.Revit.DB.View3D v3 = doc.ActiveView as Autodesk.Revit.DB.View3D;
            try
            {
                // The Transaction object is created once and reused until a commit, rollback or
                // cancel sets tx back to null.
                if (tx == null)
                {
                    tx = new Autodesk.Revit.DB.Transaction(doc, "BloomConnect");
                }
                tx.Start();
                Cancel.Enabled = true;
                progressBar1.Visible = false;
                // Clears the previous import's results and handle before the importer supplies new
                // ones.
                m_importedData = default(RevitImportedData);
                m_adoc = System.IntPtr.Zero;

                RevitImportOptions importOption = new RevitImportOptions(0);
                importOption.force_initialize();
                importOption.IsDwg = System.Convert.ToInt32(this.IsDwg);
                importOption.IsFittedCylinders = System.Convert.ToInt32(this.IsFittedCylinders);
                importOption.IsPointCloud = System.Convert.ToInt32(this.IsPointCloud);

               // Fills importOption.coords with the project position at the internal origin, its
               // angle and the base points, in feet.
               getAllBasePoints(doc, ref importOption.coords);

                // Web-only settings: URL, SAS and document path travel with the options, and the
                // point-limit choice sets max_level to -1 for the 20M option and to 3 for the
                // maximum-points option.
                if (!string.IsNullOrEmpty(bloomToken.url))
                {
                    importOption.url = bloomToken.url;
                    importOption.sas = bloomToken.sas;
                    importOption.revit_doc_path = doc.PathName;

                    if (radioButton20M.Checked)
                        importOption.max_level = -1;
                    else
                        importOption.max_level = 3;
                }

                RevitImportedDataDoc importDoc = default(RevitImportedDataDoc);

            // A new source for each import, so a cancel signalled during an earlier run does not
            // carry over.
            cancellationTokenSource = new CancellationTokenSource();
            if (!string.IsNullOrEmpty(bloomToken.url))
            {
                RevitImportWeb importer = new RevitImportWeb();
                    importer.m_progressCB = this.c_importProgressBar_cb;
                    await importer.btn_Import_Click(importOption, cancellationTokenSource);
                    importDoc = importer.importedDataDoc;
            }
            else
            {
                RevitImportDesktop importer = new RevitImportDesktop();
                importer.m_progressCB = this.c_importProgressBar_cb;
                await importer.btn_Import_Click(importOption, cancellationTokenSource);
                importDoc = importer.importedDataDoc;
            }

            // Both results come from the awaited importer; m_adoc keys every native call that
            // follows.
            this.m_importedData = importDoc.importedData;
            this.m_adoc = importDoc.m_adoc;

                bool success = false;
                // For each point-cloud index, the native call fills a 1024-character buffer with a
                // path, and the code goes on only when it returns 0. A path that exists is loaded
                // as an rcp point cloud type and placed once at the identity transform, and any
                // placed cloud marks the import successful.
                if (m_importedData.NumPointCloud > 0)
                {
                    for (int iPointCloud = 0; iPointCloud < this.m_importedData.NumPointCloud; iPointCloud++)
                    {
                        StringBuilder path_pointcloud = new StringBuilder(1024);
                        if (AdBloom_importpointcloud(this.m_adoc, iPointCloud, path_pointcloud, 1024) == 0)
                        {
                            string path = path_pointcloud.ToString();
                            if (File.Exists(path))
                            {
                                PointCloudType pointCloudType = PointCloudType.Create(doc, "rcp", path);
                                PointCloudInstance pointCloudInstance = PointCloudInstance.Create(this.commandData.Application.ActiveUIDocument.Document, pointCloudType.Id, Transform.Identity);
                                success = true;
                            }
                        }
                    }
                }
                // When the document already has a non-zero position more than 52800 feet from the
                // received one, the position is left as is and the DWGs below still import.
                setInternalOrigin(this.m_importedData, ref doc); //has to be done here before dwgs are imported

                // Each index's path comes back in a 1024-character buffer, and only an existing
                // file is imported into the active 3D view in black and white.
                for (int iDwg = 0; iDwg < this.m_importedData.NumDwg; iDwg++) //always for now, regardless of IsDwg
                {
                    StringBuilder path_dwg = new StringBuilder(1024);
                    
                    if (AdBloom_importdwg(this.m_adoc, iDwg, path_dwg, 1024) == 0)
                    {
                        string path = path_dwg.ToString();
                        CYREVEXENGINEMGR.print_line(" dwg path = " + path);

                        if (File.Exists(path))
                        {
                            Autodesk.Revit.DB.DWGImportOptions dwgImportOptions = new Autodesk.Revit.DB.DWGImportOptions();
                            dwgImportOptions.ColorMode = Autodesk.Revit.DB.ImportColorMode.BlackAndWhite;
                            //try shared coords first
                            dwgImportOptions.Placement = Autodesk.Revit.DB.ImportPlacement.Shared;
                            Autodesk.Revit.DB.ElementId resultId = null;
                            // Shared placement is tried first. A NullReferenceException or Revit's
                            // InternalException still counts as success, while any other exception
                            // retries the same file with centered placement.
                            try
                            {
                                bool ok = doc.Import(path, dwgImportOptions, v3, out resultId);
                                CYREVEXENGINEMGR.print_line("Shared_import result = " + ok.ToString());
                                success = true;
                            }
                            catch (NullReferenceException ex)
                            {
                                //Workset mismatch: revit internally unable to write to resultId, but import still works
                                success = true; // Still try import dwg, eventhough doc.Import throws.
                                CYREVEXENGINEMGR.print_line("Shared worked but exception: " + ex.ToString());
                            }
                            catch (Autodesk.Revit.Exceptions.InternalException)
                            {
                                success = true; // Still try import dwg, eventhough doc.Import throws.
                            }
                            catch (System.Exception e1)
                            {
                                CYREVEXENGINEMGR.print_line("Shared didnt work: " + e1.ToString());

                                dwgImportOptions.Placement = Autodesk.Revit.DB.ImportPlacement.Centered;
                                try
                                {
                                    bool ok = doc.Import(path, dwgImportOptions, v3, out resultId);
                                    CYREVEXENGINEMGR.print_line("doc.Import = " + ok.ToString());
                                    // A false result from the centered retry keeps any success
                                    // from earlier files or point clouds.
                                    success = success || ok;
                                }
                                catch (System.Exception e2)
                                {
                                    CYREVEXENGINEMGR.print_line("Revit Exception: " + e2.ToString());
                                }
                            }
                        }
                        else
                        {
                            CYREVEXENGINEMGR.print_line("file does not exist");
                        }
                    }
                }

            // A single placed point cloud or DWG is enough for the whole import to count as
            // successful.
            if(success)
                {
                    idStatusMessageValue.Text = "Successfully imported data. Close this option box to view it.";
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                }
                else
                {
                    idStatusMessageValue.Text = "CloudEngine did not send any data";
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                }

                // The native import is ended before the transaction closes, whether or not
                // anything was placed.
                AdBloomRevNav_importend(this.m_adoc);
                this.m_adoc = System.IntPtr.Zero; // ended: the catch must not end it again

            progressBar1.Visible = false;




            // A commit keeps the placed data, and with nothing placed the rollback leaves the
            // document untouched. The null-conditional covers Cancel_Click having already rolled
            // back and cleared tx during the await.
            if (success)
                    this.tx?.Commit();
                else
                    this.tx?.RollBack();
                this.tx = null;
            }
            catch (Exception exc)
            {
                // On any exception the native import is ended with the current handle, which is
                // zero if the success path already ended it, and the transaction is rolled back.
                AdBloomRevNav_importend(this.m_adoc);
                this.tx?.RollBack();
                this.tx = null;

                idStatusMessageValue.Text = "CloudEngine did not send any data";
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);

                CYREVEXENGINEMGR.print_line("Revit Exception: " + exc.ToString());
            }
        }

        /// <summary>
        /// Progress callback passed to both importers. The JSON becomes AdBloomProgressData and the
        /// percentage is clamped so ProgressBar.Value stays within its default 0 to 100 range and
        /// does not throw; for example -5 becomes 0 and 130 becomes 100. A non-empty message
        /// replaces the status text, and the Refresh calls repaint at once.
        /// </summary>
        private void c_importProgressBar_cb(string serializedProgressData)
        {
         JavaScriptSerializer ser = new JavaScriptSerializer();
            AdBloomProgressData progressData = ser.Deserialize<AdBloomProgressData>(serializedProgressData); 
            progressBar1.Visible = true;

            if (progressData.progress0_100 < 0) { progressData.progress0_100 = 0; }
            if (progressData.progress0_100 > 100) { progressData.progress0_100 = 100; }
            progressBar1.Value = progressData.progress0_100;
            progressBar1.Refresh();

            if (!string.IsNullOrEmpty(progressData.message))
            {
                idStatusMessageValue.Text = progressData.message;
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                idStatusMessageValue.Refresh();
            }
        }

        /// <summary>
        /// Signals the managed token, asks the native side to cancel, then rolls back and clears tx
        /// so the awaiting import finds it null.
        /// </summary>
        private void Cancel_Click(object sender, System.EventArgs e)
        {
            /*You can't cancel a task that is in the TaskStatus.ApplicationStarted state.
            To cancel a task, you must be able to call a method to stop whatever is causing the thread 
            to run. (For example, if the action is effectively performing a loop 1 million times, you need 
            some loop in that action that will finish early.)*/
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            // Called even when no token source exists or no import is running.
            AdBloomRevNav_cancelImport();
            idStatusMessageValue.Text = "Import cancelled";
         idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            progressBar1.Visible = false;
            if (tx != null)
            {
                tx.RollBack();
                tx = null;
            }
        }

        /// <summary>
        /// Exports the active 3D view to a temporary IFC file and hands that file plus coordinate
        /// data to the native export. The handler's own transaction is rolled back at the end
        /// whenever it started.
        /// </summary>
        private void btn_Export_Click(object sender, System.EventArgs e)
        {
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;
            if (doc == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "No open Document");
                return;
            }

            //uses shared coordinates
            if (!(doc.ActiveView is Autodesk.Revit.DB.View3D))
            {
                Autodesk.Revit.UI.TaskDialog.Show("Warning", "Please run this command in a 3D view");
                return;
            }

            Autodesk.Revit.DB.View3D v3 = doc.ActiveView as Autodesk.Revit.DB.View3D;

            Autodesk.Revit.DB.Transaction tx = new Autodesk.Revit.DB.Transaction(doc, "BloomConnect"); // the export's own: an import may hold this.tx
            try
            {
                tx.Start();

                // Only scope boxes visible in the active view, as instances rather than types;
                // these become the vScopeBox array.
                IList<Element> scopeBoxList = new FilteredElementCollector(doc, v3.Id).OfCategory(BuiltInCategory.OST_VolumeOfInterest).WhereElementIsNotElementType().ToElements();
                bool isSectionBoxActive = v3.IsSectionBoxActive;
                string sectionBoxName = v3.Name;
                // COBie IFC version, filtered to the active view.
                Autodesk.Revit.DB.IFCExportOptions exportOption = new Autodesk.Revit.DB.IFCExportOptions
                {
                    FileVersion = Autodesk.Revit.DB.IFCVersion.IFCCOBIE,
                    FilterViewId = commandData.Application.ActiveUIDocument.Document.ActiveView.Id
                };
                string full_path = doc.PathName;
                string doc_path = Path.GetFileNameWithoutExtension(full_path);

                // GetTempFileName creates an empty .tmp file, which is deleted and re-extended, so
                // a temp name such as tmpA1.tmp leads to the export writing tmpA1.ifc in the same
                // temp folder.
                string new_path = System.IO.Path.GetTempFileName();
                File.Delete(new_path); // only its unique name is used
                new_path = System.IO.Path.ChangeExtension(new_path, ".ifc");

                string file_name = Path.GetFileNameWithoutExtension(new_path);
            // Export takes the folder and the extension-less name separately; the native call runs
            // only when it returns true.
            var isExported = doc.Export(Path.GetDirectoryName(new_path), file_name, exportOption);
                if (isExported)
                {
                    GRevitExportToBloom param = new GRevitExportToBloom(System.Convert.ToInt32(true));//isbloomce==true req by BloomCE_DLL
                    param.doc_name = doc_path;
                    param.mesh_filename = new_path;
                    
                    // The project position at the internal origin supplies angle, elevation and
                    // offsets, the same values getAllBasePoints puts into coords.
                    ProjectPosition firstProjectPosition = doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
                    param.angle = firstProjectPosition.Angle;
                    param.elevation = firstProjectPosition.Elevation;
                    param.northsouth = firstProjectPosition.NorthSouth;
                    param.eastwest = firstProjectPosition.EastWest;

                    getAllBasePoints(doc, ref param.coords);

                    List<RevitScopeBox2> vScopeBox = new List<RevitScopeBox2>();

                    // i counts the same elements added to vScopeBox, so num_scopebox equals the
                    // array length.
                    int i = 0;
                    foreach (Element scopeBox in scopeBoxList)
                    {
                    RevitScopeBox2 t = default(RevitScopeBox2);
                        t.set(scopeBox);
                        t.name = scopeBox.Name;
                        vScopeBox.Add(t);
                        i++;
                    }


                    // Without an active section box, num_sectionbox stays 0 and an empty
                    // BoundingBoxXYZ is still converted, so sectionBox is always filled. With one,
                    // the view's box and the view's name go out with a count of 1.
                    param.num_sectionbox = 0;
                    BoundingBoxXYZ bb = new BoundingBoxXYZ();
                    RevitSectionBox rbox = default(RevitSectionBox);
                    if (isSectionBoxActive)
                    {
                        bb = v3.GetSectionBox();
                        rbox.name = sectionBoxName;
                        param.num_sectionbox = 1;
                    }
                    rbox.set(bb);
                    param.sectionBox = rbox;

                    param.num_scopebox = i;
                    AdBloom_export_to_bloomce_REVIT3(param, vScopeBox.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in Export or the native call, is logged and shown in
                // red, and the rollback below still runs.
                print_line("Revit Export Exception: " + ex.ToString());
                idStatusMessageValue.Text = "Export failed: " + ex.Message;
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
            }
            //no changes to the document need to be made on export
            if (tx.HasStarted())
                tx.RollBack();
        }

        /// <summary>
        /// Logs the E/W, N/S and Elev parameters of each element in the project base point
        /// category.
        /// </summary>
        private XYZ getProjectBasePoint(Document doc)
        {
            BuiltInCategory builtInCat = BuiltInCategory.OST_ProjectBasePoint;
            var categoryFilter = new ElementCategoryFilter(builtInCat);
            var elementCollector = new FilteredElementCollector(doc).WherePasses(categoryFilter);
            var elements = elementCollector.ToElements();
            double x, y, z;
            XYZ v;
            foreach (Element bp in elements)
            {
                x = bp.ParametersMap["E/W"].AsDouble();
                y = bp.ParametersMap["N/S"].AsDouble();
                z = bp.ParametersMap["Elev"].AsDouble();

                print_line("SurveyBasePoint 1st code = " + x.ToString() + ", " + y.ToString() + ", " + z.ToString());

                v = new XYZ(x, y, z);
            }

            return new XYZ(0, 0, 0);
        }

        /// <summary>
        /// Fills param, in feet, with the project position at the internal origin and its angle,
        /// then the project base point and survey point in both internal and shared coordinates.
        /// Each array is indexed 0, 1, 2 for X or east, Y or north, and Z or elevation. The two try
        /// blocks are separate, so a failure in the first still lets the base points be written.
        /// </summary>
        public void getAllBasePoints(Document doc, ref RevitCoords param)
        {
            double dx, dy, z;

            // Shared base points are only read and logged; nothing from this loop goes into param.
            foreach (Element element in new FilteredElementCollector(doc).OfClass(typeof(BasePoint)))
            {
                BasePoint bp = element as BasePoint;
                if (bp.IsShared)
                {
                    LocationPoint pointLocation = bp.Location as LocationPoint;

                    dx = bp.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble();
                    dy = bp.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble();
                    z = bp.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();

                    print_line("SurveyBasePoint odd code = " + dx.ToString() + ", " + dy.ToString() + ", " + z.ToString());
                }
            }

            ProjectLocation pl = doc.ActiveProjectLocation;
            ProjectPosition pp0 = pl.GetProjectPosition(XYZ.Zero);

            try
            {
                param.projectZeroPoint_feet[0] = pp0.EastWest;
                param.projectZeroPoint_feet[1] = pp0.NorthSouth;
                param.projectZeroPoint_feet[2] = pp0.Elevation;
                param.angle = pp0.Angle;
                CYREVEXENGINEMGR.print_line("Internal Origin = " + pp0.EastWest + ", " + pp0.NorthSouth + ", " + pp0.Elevation);
                // The angle is in radians and the log converts it, so 0.5236 prints as about 30
                // degrees.
                CYREVEXENGINEMGR.print_line("IO angle = " + (pp0.Angle * (180.0 / System.Math.PI)));
            }
            catch (Exception e)
            {
                print_line(e.ToString());
            }

            SiteLocation sl = pl.GetSiteLocation();

            BasePoint pPB = BasePoint.GetProjectBasePoint(doc);
            BasePoint pSB = BasePoint.GetSurveyPoint(doc);

            print_line("ProjectBasePoint = " + pPB.Position.X.ToString() + ", " + pPB.Position.Y.ToString() + ", " + pPB.Position.Z.ToString());
            print_line("SurveyBasePoint = " + pSB.Position.X.ToString() + ", " + pSB.Position.Y.ToString() + ", " + pSB.Position.Z.ToString());
            print_line("ProjectBasePointSharedLarge = " + pPB.SharedPosition.X.ToString() + ", " + pPB.SharedPosition.Y.ToString() + ", " + pPB.SharedPosition.Z.ToString());
            print_line("SurveyBasePointSharedLarge = " + pSB.SharedPosition.X.ToString() + ", " + pSB.SharedPosition.Y.ToString() + ", " + pSB.SharedPosition.Z.ToString());

            try
            {
                param.projectBasePoint_feet[0] = pPB.Position.X;
                param.projectBasePoint_feet[1] = pPB.Position.Y;
                param.projectBasePoint_feet[2] = pPB.Position.Z;

                param.projectBasePointShared_feet[0] = pPB.SharedPosition.X;
                param.projectBasePointShared_feet[1] = pPB.SharedPosition.Y;
                param.projectBasePointShared_feet[2] = pPB.SharedPosition.Z;

                param.surveyBasePoint_feet[0] = pSB.Position.X;
                param.surveyBasePoint_feet[1] = pSB.Position.Y;
                param.surveyBasePoint_feet[2] = pSB.Position.Z;

                param.surveyBasePointShared_feet[0] = pSB.SharedPosition.X;
                param.surveyBasePointShared_feet[1] = pSB.SharedPosition.Y;
                param.surveyBasePointShared_feet[2] = pSB.SharedPosition.Z;
            }
            catch (Exception e)
            {
                print_line(e.ToString());
            }
        }
        /// <summary>
        /// Copies the received east/west, north/south, elevation and angle into the document's
        /// position at the internal origin. That happens only when both document offsets are still
        /// zero and the received offsets are not both zero. It returns false when the document
        /// already has a non-zero position and either offset differs by more than 5280 * 10 = 52800
        /// feet, which is ten miles.
        /// </summary>
        private bool setInternalOrigin(RevitImportedData data, ref Document doc) //useful for routing in GCS
        {
            ProjectLocation pl = doc.ActiveProjectLocation;
            ProjectPosition pp0 = pl.GetProjectPosition(XYZ.Zero);

            // Example: a document at (100, 0) receiving east/west 60000 differs by 59900 > 52800
            // and returns false; a document at (0, 0) with the same input goes on to the block
            // below and is set.
            if (System.Math.Abs(pp0.EastWest - data.eastwest) > 5280 * 10 || System.Math.Abs(pp0.NorthSouth - data.northSouth) > 5280 * 10)
                if (pp0.EastWest != 0 || pp0.NorthSouth != 0) //can be zero so dont return false really
                    return false; //only allow it on the very very first exchange auto, then manual only if google origin isnt 0

            // Example: a document at (0, 0) receiving (1000, 2000) is written, while receiving (0,
            // 0) leaves it unchanged and still returns true.
            if (pp0.EastWest == 0 && pp0.NorthSouth == 0)
            {
                if (data.eastwest != 0 || data.northSouth != 0)
                {
                    pp0.EastWest = data.eastwest;
                    pp0.NorthSouth = data.northSouth;
                    pp0.Elevation = data.elevation;
                    pp0.Angle = data.angle;
                    pl.SetProjectPosition(XYZ.Zero, pp0); //sets directly
                }
            }

            return true;
        }

        private void Lb_Export_Click(object sender, System.EventArgs e)
        {

        }

        private void CYREVEXENGINEMGR_Load(object sender, System.EventArgs e)
        {

        }

        private void gb_Import_Enter(object sender, System.EventArgs e)
        {

        }

        private void groupBox1_Enter(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The desktop option changed; refreshes which buttons are enabled.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            update_ui();
        }

        private void label2_Click_1(object sender, System.EventArgs e)
        {

        }

        private void gb_Export_Enter(object sender, System.EventArgs e)
        {

        }

        private void progressBar1_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Runs on every edit: switches to the browser option, enables Import and tries to parse
        /// the trimmed text as a JSON token, so partial input shows an error until it parses. A URL
        /// that is not a well-formed absolute URI, or text that fails to parse, resets bloomToken,
        /// and the next import then takes the desktop route.
        /// </summary>
        private void richTextBoxURL_TextChanged(object sender, System.EventArgs e)
        {
            radioButtonBrowser.Checked = true;
            radioButtonDesktop.Checked = false;

            this.btn_Import.Enabled = true;

            string serializedJson = this.richTextBoxURL.Text;
            serializedJson = serializedJson.Trim();
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                bloomToken = ser.Deserialize<AdBloomWebToken>(serializedJson);
                if (!Uri.IsWellFormedUriString(bloomToken.url, System.UriKind.Absolute))
                {
                    idStatusMessageValue.Text = "Error: Please use a URL such as https://pointhub.example/<ProjectPath>";
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                    bloomToken.Reset();
                }
            }
            catch
            {
                idStatusMessageValue.Text = "Error: Please paste a valid token from a site or subdomain of https://pointhub.example";
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                bloomToken.Reset();
            }
        }

        /// <summary>
        /// The browser option changed; update_ui keeps Import enabled for it even without the peer.
        /// </summary>
        private void radioButtonBrowser_CheckedChanged(object sender, System.EventArgs e)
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

        private void flowLayoutPanel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        private void gb_license_Enter(object sender, System.EventArgs e)
        {

        }

        private void groupBox2_Enter(object sender, System.EventArgs e)
        {

        }

        private void label1_Click(object sender, System.EventArgs e)
        {

        }

        private void label1_Click_1(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Opens the important link when an important version exists, otherwise the regular link,
        /// matching the constructor's choice of which version to display.
        /// </summary>
        private void idDownloadLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            idDownloadLink.LinkVisited = true;
            if (string.IsNullOrEmpty(versioning.new_important_version))
                System.Diagnostics.Process.Start(versioning.new_link);
            else
                System.Diagnostics.Process.Start(versioning.new_important_link);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches both native callbacks before the controls are disposed, so the native side
            // no longer holds delegates into this form.
            AdBloom_reset_chat_member_joined_cb();
            AdBloom_set_bloom_status_cb(null);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Container for designer components; disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox gb_Import;
        private System.Windows.Forms.Button btn_Import;
        private System.Windows.Forms.GroupBox gb_Export;
        private System.Windows.Forms.Button btn_Export;
        private System.Windows.Forms.Label LabelExport;
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Single status line written by the import, export, progress, cancel, token and native
        /// status paths; the latest writer wins.
        /// </summary>
        private System.Windows.Forms.Label idStatusMessageValue;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.RadioButton radioButtonBrowser;
        private System.Windows.Forms.RadioButton radioButtonDesktop;
        private System.Windows.Forms.Label labelRadioBrowser;
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Holds the pasted web token text, parsed again on each change.
        /// </summary>
        private System.Windows.Forms.RichTextBox richTextBoxURL;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.GroupBox gb_status;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonMaxPts;
        /// <summary>
        /// Checked by default and selects max_level -1 for web imports; the other option selects 3.
        /// </summary>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.labelRadioBrowser.Text = "To import pointcloud from pointhub.example, click the RCP button and paste in" +
    " the text box on left. Then press Import button.";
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
            this.LabelExport.Text = "Export the current 3D view to your BloomCE desktop app using the Shared Coordinat" +
    "es";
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
            this.idStatusMessageValue.Text = "BloomCE communication status. This can be made a very very very very long string" +
    ". So that we can test the layout";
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
        #endregion
    }
}
