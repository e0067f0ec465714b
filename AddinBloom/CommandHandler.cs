using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.Navisworks.Api.Plugins;
using System.Windows.Forms;
using WinForms = System.Windows.Forms;
using System.Web.Script.Serialization;

namespace NavisworksBloom
{
    /// <summary>
    /// These are the Bloom defaults. ExecuteCommand overwrites them when the Trimble version file
    /// exists.
    /// </summary>
    public static class ProdInfo
    {
        public static string connectString = "BloomConnect";
        public static string ceuString = "BLOOMCE";
        public static string version = "0.0.0.0";
        public static string variant = "bloom";
        public static string shortName = "BloomCE";
        public static string longName = "CYREVEX ENGINE";
        public static string pictureBoxImage = null;
    }

    internal struct AdBloomLicenseStatus
    {
        public int num_days_valid;
        public string ui_message;
    };

    public struct AdBloomProgressData
    {
        public int progress0_100;
        public string message;
    };

    public struct AdBloomVersioning
    {
        public string current_version;
        public string current_date_version;
        public string new_important_version;
        public string new_important_link;
        public string new_version;
        public string new_link;
        public string new_push_level; //"nonimportant", "important", "veryimportant"
        public string error;
    };

    /// <summary>
    /// Sequential layout with Pack = 1 means there is no padding. Field order and types must match
    /// the native struct exactly, or reordering shifts every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GCylinder
    {
        public double x;
        public double y;
        public double z;
        public double radius;
        public double length;
    };


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GNavisExportToBloom
    {
        public string doc_name;
        public string mesh_filename;
        public double angle;
        public double elevation;
        public double eastwest;
        public double northsouth;
        public double units_conversion_factor;
    };

    // https://learn.microsoft.com/en-us/dotnet/framework/interop/default-marshaling-for-strings
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NavisImportOptions
    {
        public int IsDwg;
        public int IsFittedCylinders;
        public int IsPointCloud;
        public string url;
        public string sas;
        public string revit_doc_path;
        public int max_level; //we chose to keep 0 as highest resolution
        public string product_name;
        public int isRevitCoord;
    };

    // Add-ins must at least have one class that inherits the IPlugin interface, and exposes the name of the add-in.
    // This class must also be annotated with the PluginAttribute, so that the add-in will be picked up by Navisworks.
    //
    // A plugin can also register custom context menus that integrate with Navisworks and can listen for events through overriding the
    // OnLoaded and OnUnloading methods.
    // More information about each, you can find in the navisworks .net api documentation.
    [Plugin("NavisworksNetAddinCS1.CommandHandler", "NATE",
    ToolTip = "CloudEngineConnect", //ToolTip text is shown on mouse over of the plugin button in the ribbon
    DisplayName = "CloudEngineConnect")]     //DisplayName sets the Name property of the RibbonTab, so it overrides whatever you put in Ribbon.xaml
    [Strings("BloomConnect.txt")]
    [RibbonLayout("BloomConnect.xaml")]
    [RibbonTab("ID_BloomConnectTab", DisplayName = "BloomConnectTab")]            //this doesn't do anything if ribbon is put in plk file!
    [Command("ID_BloomConnectButton",
    DisplayName = "CloudEngineConnectButton",
    CallCanExecute = CallCanExecute.DocumentNotClear,
    CanToggle = true,
    ShortcutWindowTypes = "")]
    public class CommandHandler : CommandHandlerPlugin
    {
        // One instance of CommandHandler is created when the plugin is loaded, and its ExecuteCommand method called whenever a command
        // from the plugin is executed, which is any command added to Navisworks UI via this plugin.
        // Parameters
        private static string _path = System.Reflection.Assembly.GetExecutingAssembly().Location;

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloom_start(string product_name);
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloom_version(string version);
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AdBloom_end();

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string AdBloomRevNav_versioning(string production_type);

        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern void AdBloomRevNav_lprintf(string to_print);

        public override int ExecuteCommand(string name, params string[] parameters)
        {
            // _path includes the assembly file name, so the first ".." drops the file name. For
            // example, C:\a\b\Plugin.dll\..\..\Resources resolves to C:\a\Resources.
            string picFilename = CommandHandler._path + "\\..\\..\\Resources\\Logo.bmp";
            string trimbleFilename = CommandHandler._path + "\\..\\..\\Resources\\trimble_build_version.txt";
            string bloomFilename = CommandHandler._path + "\\..\\..\\Resources\\bloom_build_version.txt";

            StreamReader ver = null;
            // The Trimble file wins when both files exist. Its values stay in the static ProdInfo
            // fields for the rest of the session, and nothing here switches them back.
            if (File.Exists(trimbleFilename)){
                ver = File.OpenText(trimbleFilename);
                ProdInfo.connectString = "TrimbleConnect";
                ProdInfo.ceuString = "TRIMBLECE";
                ProdInfo.variant = "trimble";
                ProdInfo.shortName = "TrimbleCE";
                ProdInfo.longName = "TRIMBLE CLOUD ENGINE";
            } else if (File.Exists(bloomFilename)) {
                ver = File.OpenText(bloomFilename);
            }

            ProdInfo.pictureBoxImage = picFilename;

            if (ver != null) {
                // The first line of the build version file is skipped and the version is taken
                // from the second line. If the file has only one line, version becomes null and
                // null is passed to AdBloom_version.
                ProdInfo.version = ver.ReadLine();
                ProdInfo.version = ver.ReadLine();
                ver.Close();
                AdBloom_version(ProdInfo.version);
            }
            
            // The files are read and the version is sent on every command, even when the name is
            // not the button.
            if (name == "ID_BloomConnectButton")
            {
                CYREVEXENGINEMGR myForm = new CYREVEXENGINEMGR();
                myForm.ShowDialog();
            }

            // Returning 0 indicates that the command executed successfully.
            // Returning any other number is undocumented by Autodesk in the Navisworks .NET API.
            return 0;
        }

        protected override void OnLoaded()
        {
            // This starts the native library before the versioning call below. OnUnloading pairs
            // it with AdBloom_end.
            AdBloom_start("Navisworks");
            AdBloom_version(ProdInfo.version);
            string trimbleFilename = CommandHandler._path + "\\..\\..\\Resources\\trimble_build_version.txt";
            string productionStr = "BloomCE-Plugins-for-Autodesk";
            // This uses the same file check as ExecuteCommand, so the versioning query names the
            // same product variant.
            if (File.Exists(trimbleFilename)){
                productionStr = "TrimbleCE-Plugins-for-Autodesk";
            }
            string result = AdBloomRevNav_versioning(productionStr);

            var jss = new JavaScriptSerializer();
            // The result is kept statically so the manager form can read it later.
            CYREVEXENGINEMGR.versioning = jss.Deserialize<AdBloomVersioning>(result);
        }

        protected override void OnUnloading()
        {
            AdBloom_end();
        }
    }
}
