using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

// The tests share the process environment (BLOOMCE_DESKTOP) and one display: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TestSupport
{
    // Reaches a form's private controls and handlers, pumps the message loop, answers file dialogs.
    public static class FormDriver
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Any).Invoke(target, args);
        }

        // Runs check on the first form of type T that shows, then closes it.
        public static void WhenShown<T>(Action<T> check) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                try { check(form); } finally { form.Close(); }
            };
            timer.Start();
        }

        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        public static string Status(object form)
        {
            return Get<Label>(form, "idStatusMessageValue").Text;
        }

        public static void PumpUntil(Func<bool> done, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("the form did not finish in time; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Text)) + "; context " + SynchronizationContext.Current);
                Application.DoEvents();
                (SynchronizationContext.Current as PumpedContext)?.RunPosted();
                Thread.Sleep(20);
            }
        }

        // Stops the endless wait loop that an import/export leaves running until its token is cancelled.
        public static void CancelLeftover(object owner, string field = "cancellationTokenSource")
        {
            Get<CancellationTokenSource>(owner, field)?.Cancel();
        }

        // The next file dialog on this thread is answered with fileName (null: cancelled). Mono answers a
        // second modal dialog on one thread at once with the first one's result: one dialog per UI thread.
        public static void AnswerFileDialog(string fileName)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName.Contains("DialogForm") && f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                var controls = dialog.Controls.Cast<Control>().ToList();
                controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = fileName ?? "";
                controls.OfType<Button>().First(b => b.Text == (fileName == null ? "Cancel" : "Save")).PerformClick();
            };
            timer.Start();
        }

        // Runs body on a UI thread of its own (a fresh message queue), rethrowing what it throws.
        public static void OnUiThread(Action body)
        {
            Exception failure = null;
            bool done = false;
            var thread = new Thread(() =>
            {
                try
                {
                    Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(new PumpedContext());
                    Application.DoEvents(); // Mono makes the thread's message queue, so that its timers tick
                    body();
                    done = true;
                }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception(failure.Message, failure);
            if (!done)
                throw new Exception("the UI thread ended before its work was done");
        }

        // As a WinForms program runs: from its output folder, with the UI thread's synchronization context.
        public static void StartAsProgram()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }
    }

    // The synchronization context of a UI thread of a test's own: awaits resume when PumpUntil pumps.
    public sealed class PumpedContext : SynchronizationContext
    {
        readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        public override void Post(SendOrPostCallback d, object state) { posted.Enqueue(() => d(state)); }

        public void RunPosted()
        {
            Action next;
            while (posted.TryDequeue(out next))
                next();
        }
    }

    // A loopback HTTP server (127.0.0.1) that serves fixed bodies by path and records each query.
    public sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        public readonly List<string> Queries = new List<string>();
        public int ChunkDelay; // milliseconds between 16 KiB chunks, for a slow download
        public readonly string Root;

        public LoopbackServer()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Serve(string path, string body)
        {
            lock (files) files[path] = Encoding.ASCII.GetBytes(body);
            return Root + path;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                byte[] body;
                lock (files)
                {
                    Queries.Add(context.Request.Url.Query);
                    files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body);
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    context.Response.ContentLength64 = body.Length;
                    try
                    {
                        for (int at = 0; at < body.Length; at += 16384)
                        {
                            context.Response.OutputStream.Write(body, at, Math.Min(16384, body.Length - at));
                            Thread.Sleep(ChunkDelay);
                        }
                    }
                    catch (HttpListenerException) { } // the client went away
                }
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }
}
