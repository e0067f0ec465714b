// Stand-in for the Revit program: reads an add-in's .addin manifest, opens a model file (a small JSON
// document), runs the add-in's command, then prints what the document holds. Not Autodesk's code.
//
// Model file: {"path": "...", "activeView": {"is3D": true, "name": "{3D}", "sectionBox": {"min": [x,y,z], "max": [x,y,z]}},
//   "projectPosition": {"eastWest": 0, "northSouth": 0, "elevation": 0, "angle": 0},
//   "projectBasePoint": {"position": [x,y,z], "sharedPosition": [x,y,z]}, "surveyPoint": {...},
//   "scopeBoxes": [{"name": "...", "min": [x,y,z], "max": [x,y,z]}]}
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit
{
    public static class Host
    {
        static XYZ Point(JToken xyz)
        {
            return xyz == null ? XYZ.Zero : new XYZ((double)xyz[0], (double)xyz[1], (double)xyz[2]);
        }

        static BoundingBoxXYZ Box(JToken box)
        {
            return box == null || !box.HasValues ? null : new BoundingBoxXYZ { Min = Point(box["min"]), Max = Point(box["max"]) };
        }

        static void AddBasePoint(Document document, JToken point, bool shared)
        {
            var position = Point(point?["position"]);
            var basePoint = document.Add(new BasePoint { IsShared = shared, Position = position, SharedPosition = Point(point?["sharedPosition"]), Name = shared ? "Survey Point" : "Project Base Point", category = shared ? BuiltInCategory.OST_SharedBasePoint : BuiltInCategory.OST_ProjectBasePoint });
            basePoint.builtIn[BuiltInParameter.BASEPOINT_EASTWEST_PARAM] = basePoint.ParametersMap["E/W"] = new Parameter(basePoint.SharedPosition.X);
            basePoint.builtIn[BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM] = basePoint.ParametersMap["N/S"] = new Parameter(basePoint.SharedPosition.Y);
            basePoint.builtIn[BuiltInParameter.BASEPOINT_ELEVATION_PARAM] = basePoint.ParametersMap["Elev"] = new Parameter(basePoint.SharedPosition.Z);
        }

        public static Document Open(string modelFile)
        {
            var model = JObject.Parse(File.ReadAllText(modelFile));
            var document = new Document { PathName = (string)model["path"] ?? Path.GetFullPath(modelFile) };
            var view = model["activeView"];
            document.ActiveView = (bool?)view?["is3D"] ?? true
                ? document.Add(new View3D { Name = (string)view?["name"] ?? "{3D}", sectionBox = Box(view?["sectionBox"]), category = BuiltInCategory.OST_Views })
                : document.Add(new View { Name = (string)view?["name"] ?? "Level 1", category = BuiltInCategory.OST_Views });
            var position = model["projectPosition"];
            if (position != null)
                document.ActiveProjectLocation.position = new ProjectPosition((double)position["eastWest"], (double)position["northSouth"], (double)position["elevation"], (double)position["angle"]);
            AddBasePoint(document, model["projectBasePoint"], false);
            AddBasePoint(document, model["surveyPoint"], true);
            foreach (var scopeBox in model["scopeBoxes"] ?? new JArray())
                document.Add(new Element { Name = (string)scopeBox["name"], boundingBox = Box(scopeBox), category = BuiltInCategory.OST_VolumeOfInterest });
            return document;
        }

        public static ExternalCommandData CommandData(Document document)
        {
            return new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = document } } };
        }

        // The command that the manifest names, loaded from the assembly beside the manifest.
        public static IExternalCommand LoadCommand(string manifest)
        {
            // Only the first AddIn whose Type is Command is used, and Application entries and the
            // other manifest elements are ignored, while Revit registers every add-in that a
            // manifest lists.
            var addin = XDocument.Load(manifest).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Command");
            string assembly = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addin.Element("Assembly"));
            string folder = Path.GetDirectoryName(assembly);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            return (IExternalCommand)Assembly.LoadFrom(assembly).CreateInstance((string)addin.Element("FullClassName"));
        }

        public static string Describe(Document document)
        {
            var text = new StringBuilder();
            text.AppendLine("Document " + document.PathName);
            foreach (var cloud in document.Elements.OfType<PointCloudInstance>())
            {
                var type = document.Elements.OfType<PointCloudType>().First(t => t.Id.IntegerValue == cloud.TypeId.IntegerValue);
                text.AppendLine("  point cloud " + type.Path + " (" + type.Format + ")");
            }
            foreach (var dwg in document.Elements.OfType<ImportInstance>())
                text.AppendLine("  DWG " + dwg.Path + " in " + dwg.ViewName + ", placement " + dwg.Placement);
            text.AppendLine("  project position " + document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero));
            text.AppendLine("  last transaction " + (document.LastTransaction ?? "none"));
            return text.ToString();
        }

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono RevitAPI.exe <add-in .addin manifest> <model file>");
                return 2;
            }
            var document = Open(args[1]);
            string message = "";
            var result = LoadCommand(args[0]).Execute(CommandData(document), ref message, new ElementSet());
            Console.WriteLine("Command " + result + (message == "" ? "" : ": " + message));
            Console.Write(Describe(document));
            return 0;
        }
    }
}
