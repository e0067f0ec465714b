// Stand-in for the Navisworks program: opens a model as the active document, loads an add-in's plug-ins,
// runs their commands, unloads them, then prints what the document holds. Not Autodesk's code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api.Plugins;
using Newtonsoft.Json.Linq;

namespace Autodesk.Navisworks.Api
{
    public static class Host
    {
        // A model file may be a JSON document {"units":"Feet"}; any other file opens in meters.
        public static Document Open(string modelFile)
        {
            var document = new Document { FileName = Path.GetFullPath(modelFile), Units = Units.Meters };
            try
            {
                var units = (string)JObject.Parse(File.ReadAllText(modelFile))["units"];
                if (units != null)
                    document.Units = (Units)Enum.Parse(typeof(Units), units);
            }
            catch (Newtonsoft.Json.JsonException) { }
            Application.ActiveDocument = document;
            return document;
        }

        // Registers and loads each plug-in class of the add-in (OnLoaded is called).
        public static PluginRecord[] Load(Assembly addin)
        {
            // The add-in's own dependencies come from its folder.
            string folder = Path.GetDirectoryName(addin.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            var records = addin.GetTypes()
                .Where(t => typeof(Plugin).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => new { t, a = t.GetCustomAttribute<PluginAttribute>() })
                .Where(x => x.a != null)
                .Select(x => new PluginRecord { type = x.t, Id = x.a.Name + "." + x.a.DeveloperId })
                .ToArray();
            foreach (var record in records)
            {
                Application.Plugins.records.Add(record);
                record.LoadPlugin();
            }
            return records;
        }

        // Runs every command that the plug-in declares, as its ribbon buttons would.
        public static void ExecuteCommands(PluginRecord record)
        {
            var plugin = (CommandHandlerPlugin)record.LoadedPlugin;
            foreach (var command in record.type.GetCustomAttributes<CommandAttribute>())
                plugin.ExecuteCommand(command.Id);
        }

        public static void Unload(PluginRecord record)
        {
            ((CommandHandlerPlugin)record.LoadedPlugin).OnUnloading();
            Application.Plugins.records.Remove(record);
        }

        public static string Describe(Document document)
        {
            var text = new System.Text.StringBuilder();
            text.AppendLine("Document " + document.FileName + " (" + document.Units + ")");
            foreach (var file in document.AppendedFiles)
                text.AppendLine("  appended " + file);
            foreach (var item in document.SavedViewpoints.Value)
                Describe(item, "  ", text);
            return text.ToString();
        }

        static void Describe(SavedItem item, string indent, System.Text.StringBuilder text)
        {
            var folder = item as FolderItem;
            if (folder == null)
            {
                text.AppendLine(indent + "viewpoint " + item.DisplayName + " at " + ((SavedViewpoint)item).Viewpoint.Position);
                return;
            }
            text.AppendLine(indent + "folder " + item.DisplayName);
            foreach (var child in folder.Children)
                Describe(child, indent + "  ", text);
        }

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono Autodesk.Navisworks.Api.exe <add-in.dll> <model file>");
                return 2;
            }
            var document = Open(args[1]);
            foreach (var record in Load(Assembly.LoadFrom(args[0])))
            {
                ExecuteCommands(record);
                Unload(record);
            }
            Console.Write(Describe(document));
            return 0;
        }
    }
}
