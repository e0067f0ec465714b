/*
 * Tests for the standalone export window. They cover its opening state, how a pasted token is
 * accepted or rejected, and saving a downloaded file. Downloads come from a loopback server, and
 * the file dialog is answered in advance. The tests pump messages until the token box clears,
 * which marks that the download has ended.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BloomWebExportUI;
using TestSupport;
using Xunit;
using static TestSupport.FormDriver;

namespace BloomWebExportUITest
{
    public class MainAppTests
    {
        /// <summary>
        /// This runs before every test, because xUnit creates a new instance for each one.
        /// </summary>
        public MainAppTests() { StartAsProgram(); }

        [Fact]
        public void The_window_opens_with_its_icon_title_and_prompt()
        {
            using (var app = new MainApp())
            {
                app.Show();
                Assert.NotNull(app.Icon);
                Assert.Equal("Export Cloud Engine data from web token", app.Text);
                Assert.Equal("Paste security token from Cloud Engine Explorer above", Status(app));
            }
        }

        [Fact]
        public void A_pasted_token_is_taken_only_when_it_is_json_with_an_absolute_url()
        {
            using (var app = new MainApp())
            {
                var box = Get<TextBox>(app, "richTextBoxURL");
                // A token is accepted only as JSON with an absolute URL. Both url and sas are
                // kept.
                box.Text = "{\"url\":\"https://pointdata.example/site\",\"sas\":\"sig=1\"}";
                Assert.Equal("https://pointdata.example/site", Get<AdBloomWebToken>(app, "bloomToken").url);
                Assert.Equal("sig=1", Get<AdBloomWebToken>(app, "bloomToken").sas);

                box.Text = "not a token";
                Assert.StartsWith("Error: Please paste a valid token", Status(app));
                Assert.Equal("", Get<AdBloomWebToken>(app, "bloomToken").url);

                // A relative URL is rejected like plain text: an error status, and the stored url
                // is reset to an empty string.
                box.Text = "{\"url\":\"site/relative\",\"sas\":\"\"}";
                Assert.StartsWith("Error: Please use a URL such as", Status(app));
                Assert.Equal("", Get<AdBloomWebToken>(app, "bloomToken").url);
            }
        }

        [Fact]
        public void Save_as_writes_the_served_data_to_the_chosen_file()
        {
            using (var server = new LoopbackServer())
            {
                string url = server.Serve("cloud.e57", new string('p', 200000));
                string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".e57");
                OnUiThread(() =>
                {
                    using (var app = new MainApp())
                    {
                        app.Show();
                        var box = Get<TextBox>(app, "richTextBoxURL");
                        // The sas "sv=2&sig=abc" must reach the server unchanged, ampersand
                        // included, as the query string.
                        box.Text = "{\"url\":\"" + url + "\",\"sas\":\"sv=2&sig=abc\"}";

                        // The file dialog's answer is queued before the click that opens it.
                        AnswerFileDialog(target);
                        Click(app, "btnExport_Click");
                        PumpUntil(() => box.Text == "");
                        CancelLeftover(app);

                        Assert.Equal(100, Get<ProgressBar>(app, "progressBar1").Value);
                        Assert.Equal("Download finished", Status(app));
                    }
                });
                // 200,000 'p' characters are 200,000 bytes, so the length proves the whole body
                // was written.
                Assert.Equal(200000, new FileInfo(target).Length);
                Assert.Equal("?sv=2&sig=abc", server.Queries[0]);
                File.Delete(target);
            }
        }

        [Fact]
        public void Save_as_with_a_bad_url_or_without_a_file_writes_nothing()
        {
            using (var server = new LoopbackServer())
            {
                string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rcp");
                OnUiThread(() =>
                {
                    using (var app = new MainApp())
                    {
                        app.Show();
                        var box = Get<TextBox>(app, "richTextBoxURL");
                        // The server serves nothing under this path, so the download fails: an
                        // "Error: " status, and no target file is created.
                        box.Text = "{\"url\":\"" + server.Root + "missing.e57\",\"sas\":\"\"}";
                        AnswerFileDialog(target);
                        Click(app, "btnExport_Click");
                        PumpUntil(() => box.Text == "");
                        CancelLeftover(app);
                        Assert.StartsWith("Error: ", Status(app));
                    }
                });
                Assert.False(File.Exists(target));

                OnUiThread(() =>
                {
                    using (var app = new MainApp())
                    {
                        app.Show();
                        // A null answer acts as a cancelled file dialog. The status is set without
                        // any download.
                        AnswerFileDialog(null);
                        Click(app, "btnExport_Click");
                        Assert.Equal("Please provide a valid filename", Status(app));
                    }
                });
            }
        }
    }
}
