// Stand-in for the Revit API (Autodesk.Revit.DB, .UI, .Exceptions): only the members the add-ins call,
// plus the state a host needs. Not Autodesk's code. Lengths are in feet, as in Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.Exceptions
{
    public class InternalException : Exception
    {
        public InternalException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { INVALID, OST_VolumeOfInterest, OST_ProjectBasePoint, OST_SharedBasePoint, OST_PointClouds, OST_ImportObjectStyles, OST_Views }
    public enum BuiltInParameter { BASEPOINT_EASTWEST_PARAM, BASEPOINT_NORTHSOUTH_PARAM, BASEPOINT_ELEVATION_PARAM }
    public enum ImportColorMode { Inverted, BlackAndWhite, Preserved }
    public enum ImportPlacement { Origin, Centered, Shared, Site }
    public enum IFCVersion { Default, IFC2x2, IFC2x3, IFCCOBIE, IFC4 }

    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z); }
    }

    public class Transform
    {
        public static Transform Identity { get { return new Transform(); } }
        public XYZ Origin { get; } = XYZ.Zero;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
    }

    public class ElementId
    {
        public ElementId(int value) { IntegerValue = value; }
        public int IntegerValue { get; }
        public override string ToString() { return IntegerValue.ToString(); }
    }

    public class ElementSet { }

    public class Parameter
    {
        readonly double value;
        public Parameter(double value) { this.value = value; }
        public double AsDouble() { return value; }
    }

    public class ParameterMap
    {
        readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
        public Parameter this[string name] { get { return parameters[name]; } internal set { parameters[name] = value; } }
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; }
    }

    public class Element
    {
        internal BuiltInCategory category;
        internal BoundingBoxXYZ boundingBox;
        internal readonly Dictionary<BuiltInParameter, Parameter> builtIn = new Dictionary<BuiltInParameter, Parameter>();

        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        public Document Document { get; internal set; }
        public virtual Location Location { get { return null; } }
        public ParameterMap ParametersMap { get; } = new ParameterMap();
        /// <summary>
        /// A built-in parameter the element lacks throws KeyNotFoundException in this stub, unlike
        /// Revit, which returns null.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameter) { return builtIn[parameter]; }
        /// <summary>
        /// The view argument is ignored in this stub, so every view gives the same stored box,
        /// unlike Revit, which can give a view-specific box.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) { return boundingBox; }
    }

    public abstract class ElementType : Element { }

    public class View : Element { }

    public class View3D : View
    {
        internal BoundingBoxXYZ sectionBox;
        public bool IsSectionBoxActive { get { return sectionBox != null; } }
        public BoundingBoxXYZ GetSectionBox() { return sectionBox; }
    }

    public class BasePoint : Element
    {
        public bool IsShared { get; internal set; }
        public XYZ Position { get; internal set; }
        public XYZ SharedPosition { get; internal set; }
        public override Location Location { get { return new LocationPoint(Position); } }

        public static BasePoint GetProjectBasePoint(Document document)
        {
            return document.elements.OfType<BasePoint>().First(p => !p.IsShared);
        }

        public static BasePoint GetSurveyPoint(Document document)
        {
            return document.elements.OfType<BasePoint>().First(p => p.IsShared);
        }
    }

    public class PointCloudType : ElementType
    {
        public string Format { get; private set; }
        public string Path { get; private set; }

        public static PointCloudType Create(Document document, string typeName, string identifier)
        {
            if (!File.Exists(identifier))
                throw new ArgumentException("No point cloud at " + identifier);
            return document.Add(new PointCloudType { Format = typeName, Path = identifier, Name = System.IO.Path.GetFileName(identifier), category = BuiltInCategory.OST_PointClouds });
        }
    }

    public class PointCloudInstance : Element
    {
        public ElementId TypeId { get; private set; }

        /// <summary>
        /// The transform is ignored in this stub, so no placement is kept on the instance, unlike
        /// Revit, which places the point cloud with it.
        /// </summary>
        public static PointCloudInstance Create(Document document, ElementId typeId, Transform transform)
        {
            return document.Add(new PointCloudInstance { TypeId = typeId, category = BuiltInCategory.OST_PointClouds });
        }
    }

    public class ImportInstance : Element
    {
        public string Path { get; internal set; }
        public ImportPlacement Placement { get; internal set; }
        public ImportColorMode ColorMode { get; internal set; }
        public string ViewName { get; internal set; }
    }

    public class DWGImportOptions
    {
        public ImportColorMode ColorMode { get; set; }
        public ImportPlacement Placement { get; set; }
    }

    public class IFCExportOptions
    {
        public IFCVersion FileVersion { get; set; }
        public ElementId FilterViewId { get; set; }
    }

    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest; NorthSouth = northSouth; Elevation = elevation; Angle = angle;
        }
        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
        internal ProjectPosition Copy() { return new ProjectPosition(EastWest, NorthSouth, Elevation, Angle); }
        public override string ToString() { return string.Format("E/W {0}, N/S {1}, elevation {2}, angle {3}", EastWest, NorthSouth, Elevation, Angle); }
    }

    public class SiteLocation : Element { }

    public class ProjectLocation : Element
    {
        internal ProjectPosition position = new ProjectPosition(0, 0, 0, 0);

        // This stand-in keeps one position, that of the internal origin.
        public ProjectPosition GetProjectPosition(XYZ point) { return position.Copy(); }
        public void SetProjectPosition(XYZ point, ProjectPosition position) { this.position = position.Copy(); }
        public SiteLocation GetSiteLocation() { return new SiteLocation(); }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        readonly BuiltInCategory category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }
        internal override bool Passes(Element element) { return element.category == category; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.elements; }
        /// <summary>
        /// The view id is ignored in this stub, so the collector starts from every element of the
        /// document, unlike Revit, which starts from the elements visible in that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) { elements = document.elements; }

        FilteredElementCollector Where(Func<Element, bool> keep) { elements = elements.Where(keep).ToList(); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { return Where(e => e.category == category); }
        public FilteredElementCollector OfClass(Type type) { return Where(type.IsInstanceOfType); }
        public FilteredElementCollector WherePasses(ElementFilter filter) { return Where(filter.Passes); }
        public FilteredElementCollector WhereElementIsNotElementType() { return Where(e => !(e is ElementType)); }
        public IList<Element> ToElements() { return elements.ToList(); }
        public IEnumerator<Element> GetEnumerator() { return elements.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Document
    {
        internal readonly List<Element> elements = new List<Element>();
        int nextId = 1;

        public string PathName { get; internal set; }
        public View ActiveView { get; internal set; }
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();
        public IEnumerable<Element> Elements { get { return elements; } }
        public string LastTransaction { get; internal set; }
        internal Transaction openTransaction;

        internal T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        public bool Import(string file, DWGImportOptions options, View view, out ElementId elementId)
        {
            if (!File.Exists(file))
                throw new ArgumentException("No file at " + file);
            var instance = Add(new ImportInstance { Path = file, Name = System.IO.Path.GetFileName(file), Placement = options.Placement, ColorMode = options.ColorMode, ViewName = view.Name, category = BuiltInCategory.OST_ImportObjectStyles });
            elementId = instance.Id;
            return true;
        }

        // The IFC is this stand-in's own text: its version, the view and the elements it shows.
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            var view = elements.First(e => e.Id.IntegerValue == options.FilterViewId.IntegerValue);
            var lines = new List<string> { "IFC " + options.FileVersion + " of " + PathName + ", view " + view.Name };
            lines.AddRange(elements.Where(e => !(e is ElementType) && !(e is View)).Select(e => e.GetType().Name + " " + e.Name));
            File.WriteAllLines(Path.Combine(folder, name + ".ifc"), lines);
            return true;
        }
    }

    // Keeps what was added under it on Commit, drops it (and any new project position) on RollBack.
    // A document has one open transaction at a time; only an open one can be committed or rolled back.
    public class Transaction : IDisposable
    {
        readonly Document document;
        int elementCount;
        ProjectPosition position;

        public Transaction(Document document, string name) { this.document = document; Name = name; }
        public string Name { get; }

        /// <summary>
        /// Start returns nothing in this stub, unlike Revit, where Start, Commit and RollBack
        /// return a TransactionStatus.
        /// </summary>
        public void Start()
        {
            if (document.openTransaction != null)
                throw new InvalidOperationException("Starting a new transaction is not permitted: transaction " + document.openTransaction.Name + " is open.");
            document.openTransaction = this;
            elementCount = document.elements.Count;
            position = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
        }

        public bool HasStarted() { return document.openTransaction == this; }

        void End()
        {
            if (!HasStarted())
                throw new InvalidOperationException("The transaction " + Name + " has not been started.");
            document.openTransaction = null;
        }

        public void Commit() { End(); document.LastTransaction = Name + ": committed"; }

        public void RollBack()
        {
            End();
            document.elements.RemoveRange(elementCount, document.elements.Count - elementCount);
            document.ActiveProjectLocation.SetProjectPosition(XYZ.Zero, position);
            document.LastTransaction = Name + ": rolled back";
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a transaction that was started and never ended
        /// stays open and blocks the next Start, unlike Revit, which rolls back such a transaction
        /// on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; internal set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; internal set; }
    }

    public class UIDocument
    {
        public Document Document { get; internal set; }
    }

    public static class TaskDialog
    {
        /// <summary>
        /// This stub only writes the title and instruction to the console and returns at once,
        /// unlike Revit, which shows a modal dialog and returns a TaskDialogResult.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine("TaskDialog " + title + ": " + mainInstruction);
        }
    }
}
