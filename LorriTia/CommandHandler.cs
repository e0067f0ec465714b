/*
 * Types and the Revit command for exchange with the native AdBloom library. The structs are
 * marshaled sequentially with no padding, so their field order and types must match the native
 * side. Fixed arrays of three doubles hold coordinates in feet. The command asks the library for
 * the update answer as JSON, stores it in the dialog's static versioning field, and then shows the
 * dialog modally.
 */
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DrariDor
{
    /// <summary>
    /// These are public static fields, not constants, so any code can change them at run time.
    /// </summary>
    public static class ProdInfo
    {
        public static string shortName = "BloomCE";
        public static string longName = "CYREVEX ENGINE";
        public static string pictureBoxImage = null;
    }

    public struct AdBloomProgressData
    {
        public int progress0_100;
        public string message;
    };

    public struct AdBloomVersioning
    {
        public string current_version;
        public string new_important_version;
        public string new_important_link;
        public string new_version;
        public string new_link;
    };

    /// <summary>
    /// Pack = 1 puts no padding between fields; the five doubles take 40 bytes.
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

    // Revit's coordinates in feet: the project position of the internal origin and the base points.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RevitCoords
    {
        public double angle;
        /// <summary>
        /// ByValArray with SizeConst 3 embeds each array inline as exactly three doubles. A default
        /// struct leaves these arrays null until Reset allocates them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] projectZeroPoint_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] projectBasePoint_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] projectBasePointShared_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] surveyBasePoint_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] surveyBasePointShared_feet;

        /// <summary>
        /// Zeroes the angle and gives every point a new three-element array of zeros.
        /// </summary>
        public void Reset()
        {
            angle = 0;
            projectZeroPoint_feet = new double[3];
            projectBasePoint_feet = new double[3];
            projectBasePointShared_feet = new double[3];
            surveyBasePoint_feet = new double[3];
            surveyBasePointShared_feet = new double[3];
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RevitSectionBox
    {
        public string name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] min_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] max_feet;

        /// <summary>
        /// Copies the box's corner points in Revit's internal feet.
        /// </summary>
        public void set(BoundingBoxXYZ bb)
        {
            min_feet = new double[] { bb.Min.X, bb.Min.Y, bb.Min.Z };
            max_feet = new double[] { bb.Max.X, bb.Max.Y, bb.Max.Z };
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RevitScopeBox2
    {
        public string name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] min_feet;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public double[] max_feet;

        /// <summary>
        /// Passing null to get_BoundingBox takes the element's model box rather than a box tied to
        /// a view.
        /// </summary>
        public void set(Element scopeBox)
        {
            RevitSectionBox box = new RevitSectionBox();
            box.set(scopeBox.get_BoundingBox(null));
            min_feet = box.min_feet;
            max_feet = box.max_feet;
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GRevitExportToBloom
    {
        public string doc_name;
        public string mesh_filename;
        public double angle;
        public double elevation;
        public double eastwest;
        public double northsouth;
        public RevitCoords coords;
        public int num_sectionbox;
        public RevitSectionBox sectionBox;
        public int num_scopebox;
        public int isbloomce;

        /// <summary>
        /// A struct constructor must assign every field. Reset runs last because the new
        /// RevitCoords() just assigned leaves its arrays null.
        /// </summary>
        public GRevitExportToBloom(int isbloomce)
        {
            doc_name = "";
            mesh_filename = "";
            angle = elevation = eastwest = northsouth = 0;
            coords = new RevitCoords();
            num_sectionbox = 0;
            sectionBox = new RevitSectionBox();
            num_scopebox = 0;
            this.isbloomce = isbloomce;
            coords.Reset();
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RevitImportOptions
    {
        public int IsDwg;
        public int IsFittedCylinders;
        public int IsPointCloud;
        public string url;
        public string sas;
        public string revit_doc_path;
        public int max_level; //we chose to keep 0 as highest resolution
        public RevitCoords coords;

        /// <summary>
        /// The coords arrays stay null here. Only force_initialize, through Reset, allocates them.
        /// </summary>
        public RevitImportOptions(int max_level)
        {
            IsDwg = IsFittedCylinders = IsPointCloud = 0;
            url = sas = revit_doc_path = "";
            this.max_level = max_level;
            coords = new RevitCoords();
        }

        /// <summary>
        /// Turns on all three import kinds, sets max_level to -1, and zeroes the coordinates.
        /// </summary>
        public void force_initialize()
        {
            IsDwg = IsFittedCylinders = IsPointCloud = 1;
            url = sas = revit_doc_path = "";
            max_level = -1;
            coords.Reset();
        }
    };

    // The Revit command: as Navisworks' CommandHandler does at load, it reads the update answer,
    // then shows the dialog.
    public class CommandHandler : IExternalCommand
    {
        /// <summary>
        /// The returned native string is marshaled as an ANSI C string into a managed string.
        /// </summary>
        [DllImport("AdBloom.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string AdBloomRevNav_versioning(string production_type);

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string result = AdBloomRevNav_versioning("BloomCE-Plugins-for-Autodesk");
            var jss = new JavaScriptSerializer();
            // JavaScriptSerializer matches JSON keys to the struct's field names, such as
            // "new_version".
            CYREVEXENGINEMGR.versioning = jss.Deserialize<AdBloomVersioning>(result);

            // The form is disposed only after ShowDialog returns, when the user closes it.
            using (CYREVEXENGINEMGR myForm = new CYREVEXENGINEMGR(commandData))
            {
                myForm.ShowDialog();
            }
            return Result.Succeeded;
        }
    }
}
