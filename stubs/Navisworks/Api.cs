// Stand-in for the Navisworks .NET API (Autodesk.Navisworks.Api): only the members the add-in calls,
// plus the state a host needs. Not Autodesk's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api
{
    public enum Units { Meters, Centimeters, Millimeters, Feet, Inches, Yards, Kilometers, Miles, Micrometers, Mils, Microinches }

    public enum ViewpointProjection { Perspective, Orthographic }

    public class DocumentFileException : Exception
    {
        public DocumentFileException(string message) : base(message) { }
    }

    public static class Application
    {
        public static Document ActiveDocument { get; internal set; }
        public static ApplicationPlugins Plugins { get; } = new ApplicationPlugins();
    }

    public class ApplicationPlugins
    {
        internal readonly List<PluginRecord> records = new List<PluginRecord>();

        public PluginRecord FindPlugin(string id)
        {
            return records.FirstOrDefault(r => r.Id == id);
        }
    }

    public class Document
    {
        public string FileName { get; internal set; }
        public Units Units { get; internal set; }
        public List<string> AppendedFiles { get; } = new List<string>();
        public DocumentSavedViewpoints SavedViewpoints { get; } = new DocumentSavedViewpoints();

        public void AppendFile(string fileName)
        {
            // Only checks that the file exists and records its name, so any existing file appends
            // without being read, where Navisworks loads the file into the model and fails on one
            // it cannot read.
            if (!File.Exists(fileName))
                throw new DocumentFileException("Cannot append " + fileName);
            AppendedFiles.Add(fileName);
        }

        // The DWF is this stand-in's own text: the model and what was appended to it.
        public void ExportAsDwf(string fileName)
        {
            File.WriteAllLines(fileName, new[] { "DWF of " + FileName }.Concat(AppendedFiles));
        }
    }

    public class DocumentSavedViewpoints
    {
        public List<SavedItem> Value { get; } = new List<SavedItem>();

        public void AddCopy(SavedItem item)
        {
            Value.Add(item.CreateCopy());
        }
    }

    public abstract class SavedItem
    {
        public string DisplayName { get; set; }
        public abstract SavedItem CreateCopy();
    }

    public class FolderItem : SavedItem
    {
        public List<SavedItem> Children { get; } = new List<SavedItem>();

        public override SavedItem CreateCopy()
        {
            var copy = new FolderItem { DisplayName = DisplayName };
            copy.Children.AddRange(Children.Select(c => c.CreateCopy()));
            return copy;
        }
    }

    public class SavedViewpoint : SavedItem
    {
        public SavedViewpoint(Viewpoint viewpoint) { Viewpoint = viewpoint; }
        public Viewpoint Viewpoint { get; }
        public override SavedItem CreateCopy() { return new SavedViewpoint(Viewpoint) { DisplayName = DisplayName }; }
    }

    public class Viewpoint
    {
        public double HeightField { get; set; }
        public ViewpointProjection Projection { get; set; }
        public Point3D Position { get; set; }
        public Point3D Target { get; private set; }
        public Vector3D Up { get; private set; }

        /// <summary>
        /// PointAt and AlignUp only store their arguments here and leave Position and the camera's
        /// rotation as they were, while in Navisworks they turn the camera to face the point and to
        /// align with the up direction.
        /// </summary>
        public void PointAt(Point3D target) { Target = target; }
        public void AlignUp(Vector3D up) { Up = up; }
    }

    public class Point3D
    {
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3D ToVector3D() { return new Vector3D(X, Y, Z); }
        public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z); }
    }

    public class Vector3D
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}

namespace Autodesk.Navisworks.Api.Plugins
{
    public enum CallCanExecute { Always, DocumentNotClear }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId) { Name = name; DeveloperId = developerId; }
        public string Name { get; }
        public string DeveloperId { get; }
        public string ToolTip { get; set; }
        public string DisplayName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StringsAttribute : Attribute
    {
        public StringsAttribute(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonLayoutAttribute : Attribute
    {
        public RibbonLayoutAttribute(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RibbonTabAttribute : Attribute
    {
        public RibbonTabAttribute(string id) { Id = id; }
        public string Id { get; }
        public string DisplayName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string id) { Id = id; }
        public string Id { get; }
        public string DisplayName { get; set; }
        public CallCanExecute CallCanExecute { get; set; }
        public bool CanToggle { get; set; }
        public string ShortcutWindowTypes { get; set; }
    }

    public abstract class Plugin { }

    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string name, params string[] parameters);
        protected internal virtual void OnLoaded() { }
        protected internal virtual void OnUnloading() { }
    }

    public class PluginRecord
    {
        internal Type type;
        public string Id { get; internal set; }
        public Plugin LoadedPlugin { get; private set; }
        public bool IsLoaded { get { return LoadedPlugin != null; } }

        public void LoadPlugin()
        {
            LoadedPlugin = (Plugin)Activator.CreateInstance(type);
            (LoadedPlugin as CommandHandlerPlugin)?.OnLoaded();
        }
    }
}
