/*
 * Implements a Windows Forms dialog inside Navisworks that moves data between the open document
 * and an external engine reached through the native AdBloom.dll library. Import builds an options
 * object and runs one of two importers: the web importer when a pasted JSON token holds a URL,
 * otherwise the desktop importer. It then asks the native library, index by index, for point cloud
 * and DWG file paths to append, and for a JSON snapshot of camera views to turn into saved
 * viewpoints. Export writes the model to a temporary DWF file, or to FBX through a plugin, and
 * hands that path to the native library. Native callbacks report availability and status, a
 * progress callback passes updates to the UI thread, and a shared CancellationTokenSource links
 * the Cancel button to the running import.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;

namespace NavisworksBloom
{
    /// <summary>
    /// Holds the state of one dialog. The native handle m_adoc and the cancellation source belong
    /// only to the current import.
    /// </summary>
    public class CYREVEXENGINEMGR : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set only by chat_member_joined_cb. update_ui and the Import handler use it to allow
        /// desktop import and export.
        /// </summary>
        bool IsBloomAvailable;
        /// <summary>
        /// Token parsed from the pasted JSON. A non-empty url sends imports to the web importer and
        /// supplies the url and sas fields.
        /// </summary>
        AdBloomWebToken bloomToken;
        /// <summary>
        /// Null until the first import. Each import creates a new one, the progress callback checks
        /// it, and Cancel_Click cancels it.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        public delegate void CancelCB();
        public CancelCB cancelCB;

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void AdBloomRevNav_tell_bloomce_request_import(string serializedImportOptions);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        static extern string AdBloomRevNav_versioning(string production_type);
        /// <summary>
        /// Static, so every instance shares it. The constructor reads its version strings, and the
        /// download link handler chooses one of its links.
        /// </summary>
        public static AdBloomVersioning versioning;

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        static extern void AdBloomRevNav_lprintf([MarshalAs(UnmanagedType.LPStr)] string to_print);

        /// <summary>
        /// Holds the point cloud and DWG counts from the last import, which bound the per-index
        /// native calls.
        /// </summary>
        private NavisImportedData importedData;
        /// <summary>
        /// Native handle for the current import. It is taken from the importer's result, passed to
        /// each per-item native call, and handed to AdBloomRevNav_importend. It is zero before an
        /// import.
        /// </summary>
        public IntPtr m_adoc;

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloomRevNav_importend(IntPtr adoc);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool AdBloomRevNav_cancelImport();

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool AdBloom_initialize([MarshalAs(UnmanagedType.LPStr)] string self);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool AdBloom_has_member([MarshalAs(UnmanagedType.LPStr)] string chat_member);

        /// <summary>
        /// Writes the file path for the given index into the buffer, up to len characters. The
        /// import code uses the path only when the call returns 0.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int AdBloom_importpointcloud(IntPtr adoc, Int32 iPointCloud, System.Text.StringBuilder path_pointcloud, Int32 len);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int AdBloom_importdwg(IntPtr adoc, Int32 iDwg, System.Text.StringBuilder path_dwg, Int32 len);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern int AdBloom_importSnapshot(IntPtr adoc, System.Text.StringBuilder snapshot_path, Int32 len);

        /// <summary>
        /// Receives the document name, the exported mesh path and the factor from meters to
        /// document units.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloomNavis_export_to_bloom(GNavisExportToBloom param);

        /// <summary>
        /// Registers native function pointers for import completion and progress. The delegates
        /// must stay referenced for as long as native code may call them.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloomRevNav_set_cb
        (
              [MarshalAs(UnmanagedType.FunctionPtr)] C_ImportFinishRevNav_CB _c_importFinishRevNav_cb
            , [MarshalAs(UnmanagedType.FunctionPtr)] C_AdProgressData_CB _C_AdProgressData_CB
        );

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloomRevNav_set_chat_member_joined_cb
        (
            [MarshalAs(UnmanagedType.FunctionPtr)] C_ChatMemberJoined_CB _c_chat_member_joined_cb
        );

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloom_set_bloom_status_cb
        (
            [MarshalAs(UnmanagedType.FunctionPtr)] C_BloomStatus_CB _c_bloom_status_cb
        );

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdBloom_reset_chat_member_joined_cb();

        delegate void C_ImportFinishRevNav_CB( IntPtr adoc, string serializedImportOptions );
        delegate void C_AdProgressData_CB(string serializedProgressData); //can't use IntPtr because _C_AdProgressData_CB needs the void* to be already allocated.
        delegate void C_ChatMemberJoined_CB( string chat_member, int joined);
        delegate void C_BloomStatus_CB(string bloom_status);
        C_BloomStatus_CB m_bloomStatusCB; // held while the native library keeps it
        /// <summary>
        /// These start true and are sent as 1 or 0 in the import options. Nothing in this class
        /// changes them.
        /// </summary>
        bool IsDwg = true;
        bool IsFittedCylinders = true;
        bool IsPointCloud = true;

        /// <summary>
        /// Order matters here. The native library is initialized before it is queried, and
        /// InitializeComponent runs before chat_member_joined_cb because that call ends in
        /// update_ui, which writes to controls.
        /// </summary>
        public CYREVEXENGINEMGR()
        {

            AdBloom_initialize("Navisworks");
            bloomToken.Reset(); // BC command could have called the system with a token
            m_adoc = IntPtr.Zero;
            InitializeComponent();

            // Cancel becomes usable only once an import starts.
            Cancel.Enabled = false;

            // Seeds IsBloomAvailable and the button states from the current native member query
            // rather than waiting for a join notification.
            if (AdBloom_has_member("BloomCE"))
            {
                chat_member_joined_cb("BloomCE", 1);
            }
            else
            {
                chat_member_joined_cb("BloomCE", 0);
            }
            // A delegate that was only a temporary could be collected by the garbage collector
            // while native code still holds its pointer.
            m_bloomStatusCB = bloom_status_cb;
            AdBloom_set_bloom_status_cb(m_bloomStatusCB);

            gb_Export.Text = "Export to " + ProdInfo.shortName;
            gb_Import.Text = "Import from " + ProdInfo.shortName;
            this.Text = string.Format("Direct Connect to {0}", ProdInfo.longName);
            pictureBox1.ImageLocation = ProdInfo.pictureBoxImage;
            LabelExport.Text = string.Format("Export the CAD model to {0}", ProdInfo.shortName);
            radioButtonDesktop.Checked = true;
            radioButtonBrowser.Checked = false;
            radioButton20M.Checked = true;
            radioButtonMaxPts.Checked = false;


            // An important version takes precedence over an ordinary one when filling the version
            // labels. Every branch leaves the version group hidden.
            if (!string.IsNullOrEmpty(versioning.new_important_version))
            {
                gb_version.Visible = false;
                idCurrentVersionValue.Text = versioning.current_version;
                idDownloadLink.Text = versioning.new_important_version;
            }
            else if (!string.IsNullOrEmpty(versioning.new_version))
            {
                gb_version.Visible = false;
                idCurrentVersionValue.Text = versioning.current_version;
                idDownloadLink.Text = versioning.new_version;
            }
            else
            {
                gb_version.Visible = false;
            }
            // The license and settings controls stay hidden.
            gb_license.Visible = false;
            button_settings.Visible = false;
            cancellationTokenSource = null;
        }

        ~CYREVEXENGINEMGR()
        {
            // We don't want to call the "chat_member_joined_cb()" here because it is called during the garbage management and crashes the system
        }

        /// <summary>
        /// Native status callback. It shows the text as given and overwrites any message that
        /// update_ui wrote.
        /// </summary>
        void bloom_status_cb(string bloom_status) { idStatusMessageValue.Text = bloom_status; }

        /// <summary>
        /// Recomputes the button states from IsBloomAvailable and the import mode. When the engine
        /// is available, both buttons are enabled. Otherwise export is disabled and import is
        /// enabled only in browser mode. In that mode an empty status label gets a prompt to paste
        /// a token, while an existing message is kept.
        /// </summary>
        void update_ui()
        {
            if(IsBloomAvailable)
            {
                btn_Import.Enabled = true;
                btn_Export.Enabled = true;
                idStatusMessageValue.Text = string.Format("Connection to {0} is established", ProdInfo.shortName);
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            }
            else //By default import or export from BLOOM desktop instance is disabled
            {
                if(radioButtonBrowser.Checked)
                {
                    btn_Import.Enabled = true; //import from browser
                    if(String.IsNullOrEmpty( idStatusMessageValue.Text ) == true)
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
        /// Only the member "BloomCE" affects availability: joined 1 sets it and 0 clears it. Any
        /// other member or value leaves it unchanged, but the UI is refreshed in every case.
        /// </summary>
        void chat_member_joined_cb(string chat_member, int joined)
        {
            if(chat_member == "BloomCE" && joined == 1)
            {
                IsBloomAvailable = true;
            }
            else if (chat_member == "BloomCE" && joined == 0)
            {
                IsBloomAvailable = false;
            }

            update_ui();
        }


        /// <summary>
        /// Builds a saved viewpoint from one dynamic JSON view entry. The units argument scales
        /// positions and orthographic extents; for example, units of 1/0.3048 ≈ 3.2808 turn an eye
        /// coordinate of 2.0 into about 6.56 in a feet document. A missing property throws, and the
        /// caller catches that per entry.
        /// </summary>
        public SavedViewpoint CreateViewPoint( dynamic item, double units )
        {
            dynamic camera = item.view.camera;
            Viewpoint v = new Viewpoint();

            if(camera.perspective.Value == true)
            {
                // fovy is taken as degrees and multiplied by π/180, so 60 becomes about 1.0472
                // radians.
                v.HeightField = (double)(camera.projection.fovy.Value * 0.0174533);
                v.Projection = ViewpointProjection.Perspective;
            }
            else
            {
                // The orthographic height is the scaled top minus the scaled bottom: top 5, bottom
                // -5 and units 1 give 10.
                v.HeightField = (double)((camera.ortho_params.top.Value * units) - (camera.ortho_params.bottom.Value * units));
                v.Projection = ViewpointProjection.Orthographic;
            }
            Point3D Position = new Point3D(camera.eye[0].Value * units, camera.eye[1].Value * units, camera.eye[2].Value * units);
            Point3D LookAt = new Point3D(camera.center[0].Value * units, camera.center[1].Value * units, camera.center[2].Value * units);
            // Up is a direction, so it is not scaled.
            Point3D Up = new Point3D(camera.up[0].Value, camera.up[1].Value, camera.up[2].Value);

            // Position is assigned before PointAt so that the view direction is taken from the new
            // eye toward LookAt.
            v.Position = Position;
            v.PointAt(LookAt);
            v.AlignUp(Up.ToVector3D());

            SavedViewpoint viewPoint = new SavedViewpoint(v);
            viewPoint.DisplayName = item.name;

            // Logs the view name through the native print function.
            AdBloomRevNav_lprintf(item.name.ToString() );

            return viewPoint;
        }

        /// <summary>
        /// Runs one import from start to finish: check the mode, build the options, await the
        /// chosen importer, then pull point clouds, DWGs and a view snapshot through the native
        /// handle and report the outcome. AdBloomRevNav_importend is called on both the success
        /// path and the exception path, so this import's handle is handed back either way.
        /// </summary>
        private async void btn_Import_Click(object sender, EventArgs e)
        {

            try
            {
                // Desktop mode requires the engine to be available. Browser mode continues without
                // it.
                if (this.radioButtonDesktop.Checked && !IsBloomAvailable )
                {

                    Cancel.Enabled = false;
                    progressBar1.Visible = false;
                    this.idStatusMessageValue.Text =
                    string.Format("Please start {0} desktop and load your project.", ProdInfo.shortName);
                    this.idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                    return;
                }

                Cancel.Enabled = true;
                progressBar1.Visible = false;

                // Clears state left by a previous import before the new one starts.
                m_adoc = IntPtr.Zero;

                importedData.Reset();

                NavisImportOptions importOptions = new NavisImportOptions();
                importOptions.product_name = "Navisworks";
                importOptions.isRevitCoord = 0;

                importOptions.IsDwg = Convert.ToInt32(IsDwg);
                importOptions.IsFittedCylinders = Convert.ToInt32(IsFittedCylinders);
                importOptions.IsPointCloud = Convert.ToInt32(IsPointCloud);

                // The web fields are filled only when a token URL is held. Otherwise they keep
                // their NavisImportOptions defaults.
                if (!String.IsNullOrEmpty(bloomToken.url))
                {
                    //User loaded the URL and pressed Press Import button on this form
                    importOptions.url = bloomToken.url;
                    importOptions.sas = bloomToken.sas;
                    importOptions.revit_doc_path = Autodesk.Navisworks.Api.Application.ActiveDocument.FileName;
                    // The 20M radio button sends max_level -1, and the other choice sends 3.
                    if(radioButton20M.Checked)
                    {
                        importOptions.max_level = -1;
                    }
                    else
                    {
                        importOptions.max_level = 3;
                    }
                }

                NavisImportedDataDoc importData = new NavisImportedDataDoc();
                importData.Reset();

                // A fresh source is created for each import, so a cancel from an earlier run does
                // not carry into this one.
                cancellationTokenSource = new CancellationTokenSource();

                // The importer is chosen only by whether a token URL is held, not by which radio
                // button is checked.
                if (!String.IsNullOrEmpty(bloomToken.url))
                {
                    NavisImportWeb webimporter = new NavisImportWeb();
                    webimporter.m_progressCB = c_importProgressBar_cb;
                    await webimporter.btn_Import_Click(importOptions, cancellationTokenSource);
                    importData = webimporter.importedDataDoc;
                }
                else
                {
                    NavisImportDesktop importer = new NavisImportDesktop();
                    importer.m_progressCB = c_importProgressBar_cb;
                    await importer.btn_Import_Click(importOptions, cancellationTokenSource);
                    importData = importer.importedDataDoc;
                }

                // The importer's result supplies the counts and the native handle used by every
                // call below.
                importedData = importData.importedData;
                m_adoc = importData.m_adoc;

                bool hasData = false;
                // Each index asks for a path into a 1024-character buffer. The file is appended
                // only if it exists and a document is open.
                for (Int32 iPointCloud = 0; iPointCloud < importedData.NumPointCloud; ++iPointCloud)
                {
                    System.Text.StringBuilder path_pointcloud = new System.Text.StringBuilder(1024);
                    int res = AdBloom_importpointcloud(m_adoc, iPointCloud, path_pointcloud, 1024);
                    if (res == 0)
                    {
                        string pointcloudFilePath = path_pointcloud.ToString();

                        if (System.IO.File.Exists(pointcloudFilePath) && (Autodesk.Navisworks.Api.Application.ActiveDocument != null))
                        {
                            try
                            {
                                Autodesk.Navisworks.Api.Application.ActiveDocument.AppendFile(pointcloudFilePath);
                            }
                            catch (DocumentFileException ex)
                            {
                                AdBloomRevNav_lprintf(ex.ToString());
                            }

                            // hasData is set even when AppendFile threw, because the file was
                            // found; the exception is only logged.
                            hasData = true;
                        }
                    }
                }

                // Follows the same pattern as the point clouds, for DWG files.
                for (Int32 iDwg = 0; iDwg < importedData.NumDwg; ++iDwg)
                {
                    System.Text.StringBuilder path_dwg = new System.Text.StringBuilder(1024);
                    int res = AdBloom_importdwg(m_adoc, iDwg, path_dwg, 1024);
                    if (res == 0)
                    {
                        string dwgFilePath = path_dwg.ToString();

                        if (System.IO.File.Exists(dwgFilePath) && (Autodesk.Navisworks.Api.Application.ActiveDocument != null))
                        {
                            try
                            {
                                Autodesk.Navisworks.Api.Application.ActiveDocument.AppendFile(dwgFilePath);
                            }
                            catch (DocumentFileException ex)
                            {
                                AdBloomRevNav_lprintf( ex.ToString() );
                            }

                            hasData = true;
                        }
                    }
                }

                {
                    // There is at most one snapshot: a JSON object whose properties each hold a
                    // list of views.
                    System.Text.StringBuilder snapshot_path = new System.Text.StringBuilder(1024);
                    int res = AdBloom_importSnapshot(m_adoc, snapshot_path, 1024);
                    if (res == 0)
                    {
                        string snapshotFilePath = snapshot_path.ToString();

                        if (System.IO.File.Exists(snapshotFilePath) && (Autodesk.Navisworks.Api.Application.ActiveDocument != null))
                        {
                            // Only DocumentFileException is handled here. JSON or IO errors reach
                            // the outer catch, which reports the import as failed.
                            try
                            {
                                using (StreamReader sr = new StreamReader(snapshotFilePath))
                                {
                                    // The reciprocal of meters per unit gives document units per
                                    // meter; in millimeters this is 1/0.001 = 1000.
                                    double units_conversion_factor = 1.0 / ExtractUnitsConversionFactor();
                                    dynamic joResult = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(sr.ReadToEnd());

                                    FolderItem saveviewPointFolder = new FolderItem();
                                    saveviewPointFolder.DisplayName = "Cloud Engine";
                                    int viewNumber = 0;
                                    // Views under "@main" go straight into the "Cloud Engine"
                                    // folder. Any other property gets its own subfolder named
                                    // after it.
                                    foreach (var item in joResult)
                                    {

                                        if (Equals(item.Name, "@main")) //this is the first view including the geometry tree, it is enough to retrieve the geomtry enrtry
                                        {
                                            foreach (var location in item.Value)
                                            {
                                                // A view that fails to build is skipped without a
                                                // message and is not counted.
                                                try
                                                {
                                                    SavedViewpoint sview = CreateViewPoint(location, units_conversion_factor);
                                                    viewNumber++;
                                                    saveviewPointFolder.Children.Add(sview);
                                                }
                                                catch (Exception ex)
                                                {

                                                }
                                            }
                                        }
                                        else
                                        {
                                            FolderItem viewDataFolder = new FolderItem();
                                            viewDataFolder.DisplayName = item.Name;
                                            foreach (var location in item.Value)
                                            {
                                                try
                                                {
                                                    SavedViewpoint sview = CreateViewPoint(location, units_conversion_factor);
                                                    viewDataFolder.Children.Add(sview);
                                                    viewNumber++;
                                                }
                                                catch (Exception ex)
                                                {

                                                }
                                                
                                            }
                                            // The subfolder is added even when none of its views
                                            // could be built.
                                            saveviewPointFolder.Children.Add(viewDataFolder);

                                        }
                                    }

                                    // The folder reaches the document only if at least one view
                                    // was built.
                                    if (viewNumber > 0)
                                    {
                                        Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.AddCopy(saveviewPointFolder);
                                    }
                                }
                            }
                            catch (DocumentFileException ex)
                            {
                                AdBloomRevNav_lprintf( ex.ToString() );
                            }

                            hasData = true;
                        }
                    }
                }

                // Success is reported if any file or snapshot was found on disk, whether or not
                // appending it succeeded.
                if(hasData)
                {
                    idStatusMessageValue.Text = "Successfully imported data. Close this option box to view it.";
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                }
                else
                {
                    idStatusMessageValue.Text = string.Format("CloudEngine\twas\tnot\table to\tsend any data");
                    idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                }

                AdBloomRevNav_importend(m_adoc);

                progressBar1.Visible = false;

            }
            catch (Exception ex)
            {
                // Hands the handle back even after a failure. m_adoc is still zero if the importer
                // threw before returning.
                AdBloomRevNav_importend(m_adoc);
                idStatusMessageValue.Text = "Import failed: " + ex.Message;
                idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                progressBar1.Visible = false;
            }
        }

        /// <summary>
        /// Progress callback given to both importers. It may run off the UI thread, so control
        /// updates go through Invoke. Progress is clamped to 0–100 (130 shows as 100, -5 as 0), and
        /// updates stop once cancellation is requested. An empty message leaves the status text
        /// unchanged.
        /// </summary>
        void c_importProgressBar_cb(string serializedProgressData)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            AdBloomProgressData _progressData = serializer.Deserialize<AdBloomProgressData>(serializedProgressData);


            if (_progressData.progress0_100 < 0) { _progressData.progress0_100 = 0; }
            if (_progressData.progress0_100 > 100) { _progressData.progress0_100 = 100; }

            if (cancellationTokenSource!=null && cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }


            // Exceptions from Invoke, such as when the form's handle no longer exists, are
            // swallowed so they do not propagate into the importer.
            try
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    progressBar1.Visible = true;
                    progressBar1.Value = _progressData.progress0_100;
                    progressBar1.Refresh();
                    if (!string.IsNullOrEmpty(_progressData.message))
                    {
                        idStatusMessageValue.Text = _progressData.message;
                        idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                        idStatusMessageValue.Refresh();
                    }
                });
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Signals the managed importers through the token and tells the native side to cancel.
        /// After this the progress callback stops updating the bar.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            if (cancellationTokenSource != null)
                cancellationTokenSource.Cancel();


            AdBloomRevNav_cancelImport();
            idStatusMessageValue.Text = "Import cancelled";
            idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
        }

        /// <summary>
        /// Returns meters per one document unit; for example, feet give 12 × 2.54 / 100 = 0.3048
        /// and yards give 0.9144. Any unlisted unit is treated as meters (1.0). Callers use the
        /// reciprocal.
        /// </summary>
        public double ExtractUnitsConversionFactor()
        {
            switch (Autodesk.Navisworks.Api.Application.ActiveDocument.Units)
            {
                case (Units.Centimeters): return 1e-2;
                case (Units.Feet): return 12.0d*2.54d/100.0d;
                case (Units.Inches): return 2.54d/100.0d;
                case (Units.Kilometers): return 1e3;
                case (Units.Meters): return 1.0d;
                case (Units.Microinches): return 1e-6*2.54d/100.0d;
                case (Units.Micrometers): return 1e-6;
                case (Units.Miles): return 1609.34d;
                case (Units.Millimeters): return 1e-3;
                case (Units.Mils): return 1e-3*2.54d/100.0d;
                case (Units.Yards): return 36.0d*2.54d/100.0d;
                default: return 1.0d;
            }
        }
        /// <summary>
        /// Returns a short unit label for the document. Unlisted units fall back to "m", matching
        /// the factor's fallback.
        /// </summary>
        public string ExtractUnits()
        {
            switch (Autodesk.Navisworks.Api.Application.ActiveDocument.Units)
            {
                case (Units.Centimeters): return "cm";
                case (Units.Feet): return "ft";
                case (Units.Inches): return "in";
                case (Units.Kilometers): return "km";
                case (Units.Meters): return "m";
                case (Units.Microinches): return "muin";
                case (Units.Micrometers): return "mu";
                case (Units.Miles): return "mi";
                case (Units.Millimeters): return "mm";
                case (Units.Mils): return "mils";
                case (Units.Yards): return "yd";
                default: return "m";
            }
        }

        /// <summary>
        /// Exports the active document to a temporary mesh file and passes it to the native side
        /// with the units factor. DWF is tried first, and if no file appears, FBX is tried through
        /// the FBX export plugin. If neither produces a file, nothing is sent.
        /// </summary>
        private void btn_Export_Click(object sender, EventArgs e)
        {
            string tempPath = System.IO.Path.GetTempFileName();
            bool exportSucceeded = false;

            File.Delete(tempPath); // only its unique name is used
            // Only the extension changes, so the DWF path and the later FBX path share the
            // reserved base name.
            tempPath = System.IO.Path.ChangeExtension(tempPath, ".dwf");
            Autodesk.Navisworks.Api.Application.ActiveDocument.ExportAsDwf(tempPath);
            if (File.Exists(tempPath))
            {
                exportSucceeded = true;
            }

            if(!exportSucceeded)
            {
                tempPath = System.IO.Path.ChangeExtension(tempPath, ".fbx");

                // Finds the plugin by its id and loads it if it is not loaded yet. Execute is then
                // invoked by reflection with the output path as its single argument. If the plugin
                // is missing, the export counts as failed.
                Autodesk.Navisworks.Api.Plugins.PluginRecord pr = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("NativeExportPluginAdaptor_LcFbxExporterPlugin_Export.Navisworks");
                if (pr != null)
                {
                    if (!pr.IsLoaded) pr.LoadPlugin();
                    object[] final_arguments = new object[1];
                    final_arguments[0] = tempPath;

                    pr.LoadedPlugin.GetType().InvokeMember("Execute", BindingFlags.InvokeMethod, null, pr.LoadedPlugin, final_arguments);
                    // Success is judged only by whether the file exists afterwards.
                    exportSucceeded = File.Exists(tempPath);
                }
            }
            
            if (exportSucceeded)
            {
                GNavisExportToBloom param = new GNavisExportToBloom();
                param.doc_name = Autodesk.Navisworks.Api.Application.ActiveDocument.FileName;
                param.mesh_filename = tempPath;
                // Uses the same reciprocal factor as import: document units per meter.
                param.units_conversion_factor = 1.0 / ExtractUnitsConversionFactor();
                AdBloomNavis_export_to_bloom(param);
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
        /// Both radio handlers only refresh the button states.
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
        /// Parses the whole box as a JSON token on every edit, so a partial paste shows an error
        /// until the text is complete. Any edit switches to browser mode and enables Import. A
        /// parse failure, or a url that is not an absolute well-formed URI, resets the token, which
        /// sends the next import to the desktop importer.
        /// </summary>
        private void richTextBoxURL_TextChanged(object sender, EventArgs e)
        {
            // When this changes the state, it raises radioButtonBrowser_CheckedChanged, which runs
            // update_ui before the token is parsed.
            radioButtonBrowser.Checked = true;
            radioButtonDesktop.Checked = false;
            btn_Import.Enabled = true;
            string serializedJson = richTextBoxURL.Text;
            serializedJson = serializedJson.Trim();
            try
            {
                var serializer = new JavaScriptSerializer();
                bloomToken = serializer.Deserialize<AdBloomWebToken>(serializedJson);
                if (!Uri.IsWellFormedUriString(bloomToken.url, UriKind.Absolute))
                {
                    this.idStatusMessageValue.Text = "Error: Please use a URL such as https://scanportal.example/<ProjectPath>";
                    this.idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                    bloomToken.Reset();
                }
            }
            catch
            {
                this.idStatusMessageValue.Text = "Error: Please paste a valid token from a site or subdomain of https://scanportal.example";
                this.idStatusMessageValue.ForeColor = System.Drawing.Color.FromArgb(220, 0, 0);
                bloomToken.Reset();
            }
        }

        private void radioButtonBrowser_CheckedChanged(object sender, EventArgs e)
        {
            update_ui();
        }

        private void button_activate_Click(object sender, EventArgs e)
        {
        }

        private void button_refresh_Click(object sender, EventArgs e)
        {
        }

        private void textBox_license_TextChanged(object sender, EventArgs e)
        {
        }

        private void button_settings_Click(object sender, EventArgs e)
        {
        }

        private void gb_license_Enter(object sender, EventArgs e)
        {

        }

        private void gb_version_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the ordinary link unless an important version is set, matching the constructor's
        /// preference. Process.Start hands the link to the system's default handler.
        /// </summary>
        private void idDownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Change the color of the link text by setting LinkVisited to true.
            idDownloadLink.LinkVisited = true;
            if (string.IsNullOrEmpty(versioning.new_important_version))
                System.Diagnostics.Process.Start(versioning.new_link);
            else
                System.Diagnostics.Process.Start(versioning.new_important_link);
        }

        private void label1_Click_1(object sender, EventArgs e)
        {
        }

        private void idCurrentVersion_Click(object sender, EventArgs e)
        {

        }

        private void idCurrentVersionValue_Click(object sender, EventArgs e)
        {

        }

        private void idNewVersion_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Unregisters the native callbacks first so native code stops calling into this form, then
        /// disposes the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
        /// Container for designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer-generated layout. It creates the controls, nests the import, export, version
        /// and status groups in a top-down flow panel, places the license group outside that panel,
        /// and wires the event handlers used above. Each control created here has a matching field
        /// below.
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
            this.gb_license = new System.Windows.Forms.GroupBox();
            this.button_refresh = new System.Windows.Forms.Button();
            this.button_activate = new System.Windows.Forms.Button();
            this.textBox_license = new System.Windows.Forms.TextBox();
            this.label_license = new System.Windows.Forms.Label();
            this.gb_version = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.idDownloadLink = new System.Windows.Forms.LinkLabel();
            this.idNewVersion = new System.Windows.Forms.Label();
            this.idCurrentVersionValue = new System.Windows.Forms.Label();
            this.idCurrentVersion = new System.Windows.Forms.Label();
            this.gb_Import.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.gb_Export.SuspendLayout();
            this.gb_status.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.gb_license.SuspendLayout();
            this.gb_version.SuspendLayout();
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
            this.labelRadioBrowser.Text = "To import pointcloud from scanportal.example, click the RCP button and paste in" +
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
            this.LabelExport.Size = new System.Drawing.Size(410, 20);
            this.LabelExport.TabIndex = 0;
            this.LabelExport.Text = "Export the current 3D view to your BloomCE desktop app";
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
            this.gb_status.Location = new System.Drawing.Point(3, 875);
            this.gb_status.Name = "gb_status";
            this.gb_status.Size = new System.Drawing.Size(695, 143);
            this.gb_status.TabIndex = 7;
            this.gb_status.TabStop = false;
            this.gb_status.Text = "Status";
            // 
            // button_settings
            // 
            this.button_settings.Image = ((System.Drawing.Image)(resources.GetObject("button_settings.Image")));
            this.button_settings.Location = new System.Drawing.Point(637, 18);
            this.button_settings.Name = "button_settings";
            this.button_settings.Size = new System.Drawing.Size(49, 51);
            this.button_settings.TabIndex = 7;
            this.button_settings.UseVisualStyleBackColor = true;
            this.button_settings.Click += new System.EventHandler(this.button_settings_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.gb_Import);
            this.flowLayoutPanel1.Controls.Add(this.gb_Export);
            this.flowLayoutPanel1.Controls.Add(this.gb_version);
            this.flowLayoutPanel1.Controls.Add(this.gb_status);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(1, 2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(702, 1021);
            this.flowLayoutPanel1.TabIndex = 8;
            // 
            // gb_license
            // 
            this.gb_license.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gb_license.Controls.Add(this.button_refresh);
            this.gb_license.Controls.Add(this.button_activate);
            this.gb_license.Controls.Add(this.textBox_license);
            this.gb_license.Controls.Add(this.label_license);
            this.gb_license.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_license.Location = new System.Drawing.Point(8, 1026);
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
            // gb_version
            // 
            this.gb_version.BackColor = System.Drawing.SystemColors.Window;
            this.gb_version.Controls.Add(this.label1);
            this.gb_version.Controls.Add(this.idDownloadLink);
            this.gb_version.Controls.Add(this.idNewVersion);
            this.gb_version.Controls.Add(this.idCurrentVersionValue);
            this.gb_version.Controls.Add(this.idCurrentVersion);
            this.gb_version.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gb_version.Location = new System.Drawing.Point(3, 696);
            this.gb_version.Name = "gb_version";
            this.gb_version.Size = new System.Drawing.Size(695, 173);
            this.gb_version.TabIndex = 9;
            this.gb_version.TabStop = false;
            this.gb_version.Text = "Version update";
            this.gb_version.Enter += new System.EventHandler(this.gb_version_Enter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(21, 117);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(626, 25);
            this.label1.TabIndex = 4;
            this.label1.Text = "Click link and check the download folder of your browser for the installer";
            this.label1.Click += new System.EventHandler(this.label1_Click_1);
            // 
            // idDownloadLink
            // 
            this.idDownloadLink.AutoSize = true;
            this.idDownloadLink.Location = new System.Drawing.Point(282, 86);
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
            this.idNewVersion.Location = new System.Drawing.Point(21, 86);
            this.idNewVersion.Name = "idNewVersion";
            this.idNewVersion.Size = new System.Drawing.Size(208, 25);
            this.idNewVersion.TabIndex = 2;
            this.idNewVersion.Text = "Download new version";
            this.idNewVersion.Click += new System.EventHandler(this.idNewVersion_Click);
            // 
            // idCurrentVersionValue
            // 
            this.idCurrentVersionValue.AutoSize = true;
            this.idCurrentVersionValue.Location = new System.Drawing.Point(283, 44);
            this.idCurrentVersionValue.Name = "idCurrentVersionValue";
            this.idCurrentVersionValue.Size = new System.Drawing.Size(114, 25);
            this.idCurrentVersionValue.TabIndex = 1;
            this.idCurrentVersionValue.Text = "4.0.0.1234";
            this.idCurrentVersionValue.Click += new System.EventHandler(this.idCurrentVersionValue_Click);
            // 
            // idCurrentVersion
            // 
            this.idCurrentVersion.AutoSize = true;
            this.idCurrentVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.idCurrentVersion.Location = new System.Drawing.Point(21, 44);
            this.idCurrentVersion.Name = "idCurrentVersion";
            this.idCurrentVersion.Size = new System.Drawing.Size(223, 25);
            this.idCurrentVersion.TabIndex = 0;
            this.idCurrentVersion.Text = "Current software version";
            this.idCurrentVersion.Click += new System.EventHandler(this.idCurrentVersion_Click);
            // 
            // CYREVEXENGINEMGR
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(711, 1264);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.gb_license);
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
            this.gb_license.ResumeLayout(false);
            this.gb_license.PerformLayout();
            this.gb_version.ResumeLayout(false);
            this.gb_version.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox gb_Import;
        private System.Windows.Forms.Button btn_Import;
        private System.Windows.Forms.GroupBox gb_Export;
        private System.Windows.Forms.Button btn_Export;
        private System.Windows.Forms.Label LabelExport;
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Status label written by update_ui, the native status callback, the progress callback and
        /// the import, token and cancel handlers; the last write wins.
        /// </summary>
        private System.Windows.Forms.Label idStatusMessageValue;
        /// <summary>
        /// Enabled when an import starts, and disabled when a desktop import is refused.
        /// </summary>
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.RadioButton radioButtonBrowser;
        private System.Windows.Forms.RadioButton radioButtonDesktop;
        private System.Windows.Forms.Label labelRadioBrowser;
        /// <summary>
        /// Shown by the progress callback and hidden when an import finishes, fails or is refused.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Its text is parsed as the token on every change.
        /// </summary>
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
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel idDownloadLink;
        private System.Windows.Forms.Label idNewVersion;
        private System.Windows.Forms.Label idCurrentVersionValue;
        private System.Windows.Forms.Label idCurrentVersion;
    }
}
