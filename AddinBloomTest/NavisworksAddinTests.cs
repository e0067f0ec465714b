/*
 * Tests that drive the Navisworks add-in through the test host. Each test gets a new temporary
 * folder, published through BLOOMCE_DESKTOP, and a model file opened as the document. The add-in
 * treats that folder as the running desktop application's project: a set variable means it is
 * running, a cleared one means it is stopped. Tests first write the files the add-in reads, such
 * as the update answer, the snapshot, point clouds and DWGs. They then work the dialog on the UI
 * thread through the FormDriver helpers, pump messages until a status shows, and check the
 * document's appended files and saved viewpoints.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using NavisworksBloom;
using Newtonsoft.Json.Linq;
using TestSupport;
using Xunit;
using static TestSupport.FormDriver;

namespace AddinBloomTest
{
    // Each test runs the add-in as the Navisworks stand-in joins it, against a BloomCE folder of its own.
    public class NavisworksAddinTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own folder with
        /// a new GUID and never sees another test's files.
        /// </summary>
        readonly string bloomce = Path.Combine(Path.GetTempPath(), "bloomce-" + Guid.NewGuid());
        readonly Document document;

        public NavisworksAddinTests()
        {
            Directory.CreateDirectory(bloomce);
            // This is process-wide state. Tests that clear it to act as if the desktop application
            // were stopped leave it cleared until Dispose.
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", bloomce);
            // The model is written beside the folder, in its parent, so the folder holds only the
            // files a test writes there. Its JSON sets the document units to feet, which the
            // conversion checks against 0.3048 depend on.
            string model = Path.Combine(bloomce, "..", Guid.NewGuid() + ".nwd");
            File.WriteAllText(model, "{\"units\":\"Feet\"}");
            document = Host.Open(model);
        }

        public void Dispose()
        {
            // The variable is reset before the recursive delete, so a test that fails halfway
            // still leaves no variable pointing at a deleted folder.
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
            Directory.Delete(bloomce, true);
        }

        /// <summary>
        /// This is a direct call into the native library, so a test can probe the import handle the
        /// dialog holds after a failed import.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("AdBloom.dll")]
        static extern int AdBloom_importSnapshot(IntPtr adoc, System.Text.StringBuilder path, int len);

        /// <summary>
        /// Single throws unless the add-in assembly yields exactly one plugin record.
        /// </summary>
        static PluginRecord LoadAddin()
        {
            return Host.Load(typeof(CommandHandler).Assembly).Single();
        }

        /// <summary>
        /// Tabs in the status become spaces, so statuses built with tab separators can be compared
        /// with plain sentences.
        /// </summary>
        static string Text(object form)
        {
            return Status(form).Replace('\t', ' ');
        }

        void WriteProject()
        {
            File.WriteAllText(Path.Combine(bloomce, "north.rcp"), "north cloud");
            File.WriteAllText(Path.Combine(bloomce, "south.e57"), "south cloud");
            File.WriteAllText(Path.Combine(bloomce, "floor.dwg"), "floor plan");
            File.WriteAllText(Path.Combine(bloomce, "site.dwg"), "site plan");
            File.WriteAllText(Path.Combine(bloomce, "snapshot.json"), @"{
              ""@main"": [
                { ""name"": ""Entrance"", ""view"": { ""camera"": { ""perspective"": true, ""projection"": { ""fovy"": 45 },
                  ""eye"": [10, 0, 2], ""center"": [0, 0, 2], ""up"": [0, 0, 1] } } },
                { ""name"": ""Plan"", ""view"": { ""camera"": { ""perspective"": false, ""ortho_params"": { ""top"": 20, ""bottom"": -20 },
                  ""eye"": [0, 0, 50], ""center"": [0, 0, 0], ""up"": [0, 1, 0] } } } ],
              ""Level 1"": [
                { ""name"": ""Lobby"", ""view"": { ""camera"": { ""perspective"": true, ""projection"": { ""fovy"": 60 },
                  ""eye"": [3, 4, 1.5], ""center"": [3, 8, 1.5], ""up"": [0, 0, 1] } } } ] }");
        }

        [Fact]
        public void Loading_reads_the_update_answer_and_unloading_runs()
        {
            // The add-in reads the update answer at load. The answer offers 4.1 over the current
            // 4.0, so new_version must come through as "4.1".
            File.WriteAllText(Path.Combine(bloomce, "versioning.json"), "{\"current_version\":\"4.0\",\"new_version\":\"4.1\"}");
            var record = LoadAddin();
            Assert.Equal("4.1", CYREVEXENGINEMGR.versioning.new_version);
            Host.Unload(record);

            // The second load has no folder to read from, so the static versioning field is
            // overwritten with an error result instead of keeping the earlier answer.
            Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
            Host.Unload(LoadAddin());
            Assert.Equal("no update information", CYREVEXENGINEMGR.versioning.error);
        }

        [Fact]
        public void The_button_opens_the_dialog_showing_whether_BloomCE_runs()
        {
            // The running case comes first because clearing the variable is not undone inside the
            // loop.
            foreach (bool running in new[] { true, false })
            {
                if (!running)
                    Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
                string status = null;
                bool import = false, export = false;
                OnUiThread(() =>
                {
                    var record = LoadAddin();
                    // The handler is registered before the command runs, so it catches the dialog
                    // when the command shows it and records the status and button states.
                    WhenShown<CYREVEXENGINEMGR>(dialog =>
                    {
                        status = Status(dialog);
                        import = Get<Button>(dialog, "btn_Import").Enabled;
                        export = Get<Button>(dialog, "btn_Export").Enabled;
                    });
                    Host.ExecuteCommands(record);
                    Host.Unload(record);
                });
                Assert.Equal(running ? "Connection to BloomCE is established" : "Please start BloomCE Desktop and load your project.", status);
                Assert.Equal(running, import);
                Assert.Equal(running, export);
            }
        }

        [Fact]
        public void A_pasted_web_token_switches_to_the_browser_or_shows_its_error()
        {
            OnUiThread(() =>
            {
                using (var dialog = new CYREVEXENGINEMGR())
                {
                    // The variable is cleared after the dialog is built. The import button is
                    // still expected to be enabled, because a valid pasted token makes the import
                    // a web import that does not need the desktop application.
                    Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
                    var box = Get<RichTextBox>(dialog, "richTextBoxURL");
                    box.Text = "{\"url\":\"https://scanportal.example/p\",\"sas\":\"sig=1\"}";
                    Assert.True(Get<RadioButton>(dialog, "radioButtonBrowser").Checked);
                    Assert.True(Get<Button>(dialog, "btn_Import").Enabled);
                    Assert.Equal("https://scanportal.example/p", Get<NavisworksBloom.AdBloomWebToken>(dialog, "bloomToken").url);

                    // Each invalid paste shows its own error and clears the stored token's url to
                    // an empty string.
                    box.Text = "not json";
                    Assert.StartsWith("Error: Please paste a valid token", Status(dialog));
                    box.Text = "{\"url\":\"no/scheme\",\"sas\":\"\"}";
                    Assert.StartsWith("Error: Please use a URL such as", Status(dialog));
                    Assert.Equal("", Get<NavisworksBloom.AdBloomWebToken>(dialog, "bloomToken").url);
                }
            });
        }

        [Fact]
        public void Import_from_the_web_appends_the_served_point_cloud()
        {
            using (var server = new LoopbackServer())
            {
                // The loopback server serves the file at a local URL. The token's sas value is
                // expected to arrive as the request's query string, "?sig=2".
                string url = server.Serve("site.rcp", "served points");
                OnUiThread(() =>
                {
                    using (var dialog = new CYREVEXENGINEMGR())
                    {
                        Get<RichTextBox>(dialog, "richTextBoxURL").Text = "{\"url\":\"" + url + "\",\"sas\":\"sig=2\"}";
                        Click(dialog, "btn_Import_Click");
                        // The import finishes asynchronously, so messages are pumped until the
                        // success status appears.
                        PumpUntil(() => Status(dialog).StartsWith("Successfully imported data."));
                        CancelLeftover(dialog);
                    }
                });
                Assert.Equal("served points", File.ReadAllText(document.AppendedFiles.Single()));
                Assert.Equal("?sig=2", server.Queries.Single());
            }
        }

        [Fact]
        public void Import_from_the_desktop_appends_every_cloud_and_dwg_and_saves_the_views()
        {
            WriteProject();
            OnUiThread(() =>
            {
                using (var dialog = new CYREVEXENGINEMGR())
                {
                    Click(dialog, "btn_Import_Click");
                    PumpUntil(() => Status(dialog).StartsWith("Successfully imported data."));
                    CancelLeftover(dialog);
                }
            });
            // The two clouds come before the two DWGs, each pair in the order shown.
            Assert.Equal(new[] { "north.rcp", "south.e57", "floor.dwg", "site.dwg" }, document.AppendedFiles.Select(Path.GetFileName));

            // All imported views go into one root folder of saved viewpoints.
            var root = (FolderItem)document.SavedViewpoints.Value.Single();
            Assert.Equal("Cloud Engine", root.DisplayName);
            Assert.Equal(new[] { "Entrance", "Plan", "Level 1" }, root.Children.Select(c => c.DisplayName));
            var level1 = (FolderItem)root.Children[2];
            Assert.Equal("Lobby", level1.Children.Single().DisplayName);
            var entrance = ((SavedViewpoint)root.Children[0]).Viewpoint;
            // An eye X of 10 m becomes 10 / 0.3048 ≈ 32.808 ft.
            Assert.Equal(10 / 0.3048, entrance.Position.X, 6); // meters to the document's feet
            Assert.Equal(ViewpointProjection.Perspective, entrance.Projection);
            // The orthographic view spans top 20 to bottom -20, which is 40 m of height and 40 /
            // 0.3048 ≈ 131.234 ft.
            Assert.Equal(40 / 0.3048, ((SavedViewpoint)root.Children[1]).Viewpoint.HeightField, 6);
        }

        [Fact]
        public void Import_from_the_desktop_with_nothing_to_send_a_bad_snapshot_or_BloomCE_stopped_says_so()
        {
            // Three failures run in order, each with a new dialog. The bad snapshot is written
            // after the first case, and the variable is cleared only for the last case.
            OnUiThread(() =>
            {
                using (var dialog = new CYREVEXENGINEMGR())
                {
                    Click(dialog, "btn_Import_Click");
                    // An empty project folder gives nothing to send, so the import ends with this
                    // message.
                    PumpUntil(() => Text(dialog) == "CloudEngine was not able to send any data");
                    CancelLeftover(dialog);
                }
                File.WriteAllText(Path.Combine(bloomce, "snapshot.json"), "not json");
                using (var dialog = new CYREVEXENGINEMGR())
                {
                    Click(dialog, "btn_Import_Click");
                    PumpUntil(() => Status(dialog).StartsWith("Import failed: "));
                    Assert.Equal(-1, AdBloom_importSnapshot(dialog.m_adoc, new System.Text.StringBuilder(1024), 1024)); // the import document is ended
                    CancelLeftover(dialog);
                }
                Environment.SetEnvironmentVariable("BLOOMCE_DESKTOP", null);
                using (var dialog = new CYREVEXENGINEMGR())
                {
                    Click(dialog, "btn_Import_Click");
                    // With the desktop application stopped the status is set straight away, so no
                    // pumping is needed.
                    Assert.Equal("Please start BloomCE desktop and load your project.", Status(dialog));
                }
            });
            // None of the three failures may leave appended files or saved views behind.
            Assert.Empty(document.AppendedFiles);
            Assert.Empty(document.SavedViewpoints.Value);
        }

        [Fact]
        public void Cancel_stops_the_import()
        {
            // ChunkDelay throttles the 2,000,000-character response, so the cancel arrives while
            // "Downloading" is still showing.
            using (var server = new LoopbackServer { ChunkDelay = 50 })
            {
                string url = server.Serve("big.rcp", new string('x', 2000000));
                OnUiThread(() =>
                {
                    using (var dialog = new CYREVEXENGINEMGR())
                    {
                        dialog.Show();
                        Get<RichTextBox>(dialog, "richTextBoxURL").Text = "{\"url\":\"" + url + "\",\"sas\":\"\"}";
                        Click(dialog, "btn_Import_Click");
                        PumpUntil(() => Status(dialog).StartsWith("Downloading"));
                        Click(dialog, "Cancel_Click");
                        // Cancel sets its status at once. The import then winds down and ends with
                        // the no-data message.
                        Assert.Equal("Import cancelled", Status(dialog));
                        PumpUntil(() => Text(dialog) == "CloudEngine was not able to send any data");
                    }
                });
            }
            Assert.Empty(document.AppendedFiles);
        }

        [Fact]
        public void Export_hands_the_dwf_and_its_fields_to_BloomCE()
        {
            // The test assembly's own file is appended, so the document has content to export.
            document.AppendFile(typeof(NavisworksAddinTests).Assembly.Location);
            OnUiThread(() =>
            {
                using (var dialog = new CYREVEXENGINEMGR())
                    Click(dialog, "btn_Export_Click");
            });
            // The export lands in a "received" subfolder of the project folder: a .dwf file plus a
            // .json file of its fields beside it.
            string received = Path.Combine(bloomce, "received");
            string dwf = Directory.GetFiles(received, "*.dwf").Single();
            Assert.Contains("DWF of " + document.FileName, File.ReadAllText(dwf));
            var fields = JObject.Parse(File.ReadAllText(dwf + ".json"));
            Assert.Equal(document.FileName, (string)fields["doc_name"]);
            // For a document in feet the factor is 1 / 0.3048 ≈ 3.2808.
            Assert.Equal(1 / 0.3048, (double)fields["units_conversion_factor"], 6);
        }
    }
}
