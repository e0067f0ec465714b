using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using DrariDor;
using Newtonsoft.Json.Linq;
using TestSupport;
using Xunit;
using static TestSupport.FormDriver;

// Compiled into the tests of both Revit add-ins: LorriTia and, with WINDOWSUI defined, WINDOWSUI.
namespace RevitAddinTest
{
    public class RevitAddinTests : IDisposable
    {
#if WINDOWSUI
        const string Manifest = "WINDOWSUI.addin";
        const string IfcVersion = "IFC2x3";
        const bool ShowsVersionBox = false;
#else
        const string Manifest = "LorriTia.addin";
        const string IfcVersion = "IFCCOBIE";
        const bool ShowsVersionBox = true;
#endif
        readonly string bloomce = Path.Combine(Path.GetTempPath(), "bloomce-" + Guid.NewGuid());
        readonly string model = Path.GetTempFileName();
        Document document;
        string status; // the dialog's status once Import is done

        public RevitAddinTests()
        {
            Directory.CreateDirectory(bloomce);
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", bloomce);
            OpenModel("true", "[0, 0, 0, 0]", "{\"min\": [-50, -40, 0], \"max\": [50, 40, 30]}");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
            if (Directory.Exists(bloomce))
                Directory.Delete(bloomce, true);
            File.Delete(model);
        }

        void OpenModel(string is3D, string position, string sectionBox)
        {
            var p = JArray.Parse(position);
            File.WriteAllText(model, @"{ ""path"": ""/projects/office.rvt"",
              ""activeView"": { ""is3D"": " + is3D + @", ""name"": ""{3D}"", ""sectionBox"": " + sectionBox + @" },
              ""projectPosition"": { ""eastWest"": " + p[0] + @", ""northSouth"": " + p[1] + @", ""elevation"": " + p[2] + @", ""angle"": " + p[3] + @" },
              ""projectBasePoint"": { ""position"": [0, 0, 0], ""sharedPosition"": [120, 80, 10] },
              ""surveyPoint"": { ""position"": [-10, -5, 0], ""sharedPosition"": [110, 75, 10] },
              ""scopeBoxes"": [ { ""name"": ""North wing"", ""min"": [0, 0, 0], ""max"": [40, 30, 20] },
                                { ""name"": ""South wing"", ""min"": [-40, -30, 0], ""max"": [0, 0, 20] } ] }");
            document = Host.Open(model);
        }

        void WriteProject()
        {
            File.WriteAllText(Path.Combine(bloomce, "north.rcp"), "north cloud");
            File.WriteAllText(Path.Combine(bloomce, "south.e57"), "south cloud");
            File.WriteAllText(Path.Combine(bloomce, "floor.dwg"), "floor plan");
            File.WriteAllText(Path.Combine(bloomce, "site.dwg"), "site plan");
            File.WriteAllText(Path.Combine(bloomce, "origin.txt"), "1000 2000 30 0.5");
        }

        // The dialog as the command makes it, with its 2-second BloomCE poll stopped unless a test follows it.
        CYREVEXENGINEMGR NewDialog(bool poll = false)
        {
            var dialog = new CYREVEXENGINEMGR(Host.CommandData(document));
            if (!poll)
                Get<System.Windows.Forms.Timer>(dialog, "myTimer").Stop();
            return dialog;
        }

        // Runs an import through the dialog until its handler has finished; returns what TaskDialog printed.
        string Import(Action<CYREVEXENGINEMGR> prepare = null)
        {
            var printed = new StringWriter();
            var saved = Console.Out;
            Console.SetOut(printed);
            try
            {
                OnUiThread(() =>
                {
                    using (var dialog = NewDialog())
                    {
                        dialog.Show();
                        prepare?.Invoke(dialog);
                        Click(dialog, "btn_Import_Click");
                        PumpUntil(() => Get<Transaction>(dialog, "tx") == null);
                        status = Status(dialog);
                        CancelLeftover(dialog);
                    }
                });
            }
            finally { Console.SetOut(saved); }
            return printed.ToString();
        }

        // Starts a web import of url and waits until its download runs.
        static void StartDownloading(CYREVEXENGINEMGR dialog, string url)
        {
            dialog.Show();
            Get<RichTextBox>(dialog, "richTextBoxURL").Text = "{\"url\":\"" + url + "\",\"sas\":\"\"}";
            Click(dialog, "btn_Import_Click");
            PumpUntil(() => Status(dialog).StartsWith("Downloading"));
        }

        [Fact]
        public void The_command_opens_the_dialog_with_the_version_update()
        {
            File.WriteAllText(Path.Combine(bloomce, "versioning.json"),
                "{\"current_version\":\"4.0.0.1234\",\"new_version\":\"4.1.0.2001\",\"new_link\":\"https://pointdata.example/4.1\"}");
            bool visible = false;
            string current = null, link = null;
            OnUiThread(() =>
            {
                WhenShown<CYREVEXENGINEMGR>(dialog =>
                {
                    visible = Get<GroupBox>(dialog, "gb_version").Visible;
                    current = Get<Label>(dialog, "idCurrentVersionValue").Text;
                    link = Get<LinkLabel>(dialog, "idDownloadLink").Text;
                });
                string message = "";
                Host.LoadCommand(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Manifest))
                    .Execute(Host.CommandData(document), ref message, new ElementSet());
            });
            Assert.Equal(ShowsVersionBox, visible);
            Assert.Equal("4.0.0.1234", current);
            Assert.Equal("4.1.0.2001", link);
            Assert.Equal("https://pointdata.example/4.1", CYREVEXENGINEMGR.versioning.new_link);
        }

        [Fact]
        public void The_dialog_follows_BloomCE_every_two_seconds()
        {
            OnUiThread(() =>
            {
                using (var dialog = NewDialog(poll: true))
                {
                    dialog.Show();
                    Assert.Equal("Connection to BloomCE is established", Status(dialog));
                    Assert.True(Get<Button>(dialog, "btn_Export").Enabled);

                    Directory.Delete(bloomce, true);
                    PumpUntil(() => Status(dialog) == "Please start BloomCE Desktop and load your project.", 5);
                    Assert.False(Get<Button>(dialog, "btn_Import").Enabled);
                    Assert.False(Get<Button>(dialog, "btn_Export").Enabled);

                    Directory.CreateDirectory(bloomce);
                    PumpUntil(() => Status(dialog) == "Connection to BloomCE is established", 5);
                    Assert.True(Get<Button>(dialog, "btn_Import").Enabled);
                }
            });
        }

        [Fact]
        public void A_pasted_web_token_switches_to_the_browser_or_shows_its_error()
        {
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
            OnUiThread(() =>
            {
                using (var dialog = NewDialog())
                {
                    var box = Get<RichTextBox>(dialog, "richTextBoxURL");
                    box.Text = "{\"url\":\"https://pointhub.example/p\",\"sas\":\"sig=1\"}";
                    Assert.True(Get<RadioButton>(dialog, "radioButtonBrowser").Checked);
                    Assert.True(Get<Button>(dialog, "btn_Import").Enabled);
                    Assert.Equal("https://pointhub.example/p", Get<AdBloomWebToken>(dialog, "bloomToken").url);

                    box.Text = "not json";
                    Assert.StartsWith("Error: Please paste a valid token", Status(dialog));
                    box.Text = "{\"url\":\"no/scheme\",\"sas\":\"\"}";
                    Assert.StartsWith("Error: Please use a URL such as", Status(dialog));
                    Assert.Equal("", Get<AdBloomWebToken>(dialog, "bloomToken").url);
                }
            });
        }

        [Fact]
        public void Import_from_the_web_creates_a_point_cloud_and_commits()
        {
            using (var server = new LoopbackServer())
            {
                string url = server.Serve("site.rcp", "served points");
                Import(dialog => Get<RichTextBox>(dialog, "richTextBoxURL").Text = "{\"url\":\"" + url + "\",\"sas\":\"sig=2\"}");
                var type = document.Elements.OfType<PointCloudType>().Single();
                Assert.Equal("served points", File.ReadAllText(type.Path));
                Assert.Equal(type.Id.IntegerValue, document.Elements.OfType<PointCloudInstance>().Single().TypeId.IntegerValue);
                Assert.Equal("?sig=2", server.Queries.Single());
                Assert.Equal("BloomConnect: committed", document.LastTransaction);
            }
        }

        [Fact]
        public void Import_from_the_desktop_places_clouds_dwgs_and_the_first_origin()
        {
            WriteProject();
            Import();
            Assert.Equal(new[] { "north.rcp", "south.e57" }, document.Elements.OfType<PointCloudType>().Select(t => Path.GetFileName(t.Path)));
            Assert.Equal(2, document.Elements.OfType<PointCloudInstance>().Count());
            var dwgs = document.Elements.OfType<ImportInstance>().ToList();
            Assert.Equal(new[] { "floor.dwg", "site.dwg" }, dwgs.Select(d => Path.GetFileName(d.Path)));
            Assert.All(dwgs, d => Assert.Equal(ImportPlacement.Shared, d.Placement));
            Assert.All(dwgs, d => Assert.Equal("{3D}", d.ViewName));
            var position = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
            Assert.Equal(new[] { 1000, 2000, 30, 0.5 }, new[] { position.EastWest, position.NorthSouth, position.Elevation, position.Angle });
            Assert.Equal("BloomConnect: committed", document.LastTransaction);
            Assert.Equal("Successfully imported data. Close this option box to view it.", status);
        }

        [Fact]
        public void An_origin_is_not_taken_once_the_project_has_a_position()
        {
            WriteProject();
            OpenModel("true", "[10, 20, 3, 0]", "{}");
            Import();
            var position = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
            Assert.Equal(new[] { 10.0, 20, 3, 0 }, new[] { position.EastWest, position.NorthSouth, position.Elevation, position.Angle });
            Assert.Equal("BloomConnect: committed", document.LastTransaction);
        }

        [Fact]
        public void Import_from_the_desktop_refuses_or_rolls_back_when_it_cannot_place_data()
        {
            Import();
            Assert.Equal("CloudEngine did not send any data", status);
            Assert.Empty(document.Elements.OfType<PointCloudInstance>());
            Assert.Equal("BloomConnect: rolled back", document.LastTransaction);

            OpenModel("false", "[0, 0, 0, 0]", "{}");
            Assert.Contains("TaskDialog Warning: Please run this command in a 3D view", Import());
            Assert.Null(document.LastTransaction);

            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
            OnUiThread(() =>
            {
                using (var dialog = NewDialog())
                {
                    Click(dialog, "btn_Import_Click");
                    Assert.Equal("Please start BloomCE desktop and load your project, for the desktop option", Status(dialog));
                }
            });
        }

        [Fact]
        public void Cancel_stops_the_import_and_rolls_back()
        {
            using (var server = new LoopbackServer { ChunkDelay = 50 })
            {
                string url = server.Serve("big.rcp", new string('x', 2000000));
                OnUiThread(() =>
                {
                    using (var dialog = NewDialog())
                    {
                        StartDownloading(dialog, url);
                        Click(dialog, "Cancel_Click");
                        Assert.Equal("Import cancelled", Status(dialog));
                        Assert.Equal("BloomConnect: rolled back", document.LastTransaction);
                        PumpUntil(() => Status(dialog) == "CloudEngine did not send any data"); // the import ends without data
                        CancelLeftover(dialog);
                    }
                });
            }
            Assert.Empty(document.Elements.OfType<PointCloudInstance>());
        }

        [Fact]
        public void Export_during_an_import_leaves_the_import_its_transaction()
        {
            using (var server = new LoopbackServer { ChunkDelay = 50 })
            {
                string url = server.Serve("site.rcp", new string('x', 400000));
                OnUiThread(() =>
                {
                    using (var dialog = NewDialog())
                    {
                        StartDownloading(dialog, url);
                        Click(dialog, "btn_Export_Click");
                        PumpUntil(() => Status(dialog).StartsWith("Successfully imported data."));
                        CancelLeftover(dialog);
                    }
                });
            }
            Assert.Single(document.Elements.OfType<PointCloudInstance>());
            Assert.Equal("BloomConnect: committed", document.LastTransaction);
        }

        [Fact]
        public void Export_hands_the_ifc_positions_and_boxes_to_BloomCE_and_leaves_the_document()
        {
            WriteProject();
            Import();
            int elements = document.Elements.Count();
            foreach (bool sectionBoxActive in new[] { true, false })
            {
                if (!sectionBoxActive)
                {
                    Directory.Delete(Path.Combine(bloomce, "received"), true);
                    OpenModel("true", "[5, 6, 7, 0.25]", "{}");
                    elements = document.Elements.Count();
                }
                OnUiThread(() =>
                {
                    using (var dialog = NewDialog())
                        Click(dialog, "btn_Export_Click");
                });
                string ifc = Directory.GetFiles(Path.Combine(bloomce, "received"), "*.ifc").Single();
                Assert.StartsWith("IFC " + IfcVersion + " of /projects/office.rvt, view {3D}", File.ReadAllText(ifc));
                var fields = JObject.Parse(File.ReadAllText(ifc + ".json"));
                Assert.Equal("office", (string)fields["doc_name"]);
                Assert.Equal(sectionBoxActive ? 1000 : 5, (double)fields["eastwest"]);
                Assert.Equal(new[] { 120.0, 80, 10 }, fields["coords"]["projectBasePointShared_feet"].ToObject<double[]>());
                Assert.Equal(new[] { -10.0, -5, 0 }, fields["coords"]["surveyBasePoint_feet"].ToObject<double[]>());
                Assert.Equal(new[] { "North wing", "South wing" }, fields["scopeBoxes"].Select(b => (string)b["name"]));
                Assert.Equal(new[] { -40.0, -30, 0 }, fields["scopeBoxes"][1]["min_feet"].ToObject<double[]>());
                if (sectionBoxActive)
                    Assert.Equal(new[] { 50.0, 40, 30 }, fields["sectionBox"]["max_feet"].ToObject<double[]>());
                else
                    Assert.Null(fields["sectionBox"]);
                Assert.Equal(elements, document.Elements.Count());
                Assert.Equal("BloomConnect: rolled back", document.LastTransaction);
            }
        }
    }
}
