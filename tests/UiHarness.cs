/*
 * Test helpers: every Windows Forms call runs on one long-lived UI thread, the main window is built
 * as the program builds it, waits pump that thread's messages, and modal dialogs are answered from
 * a timer that runs inside their message loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ramtest_gui.Tests
{
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static readonly List<System.Windows.Forms.Timer> modalTimers = new List<System.Windows.Forms.Timer>();

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Runs the test body on the UI thread and rethrows what it throws.
        /// </summary>
        public static void Run(Action body)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception ex)
                    {
                        failure = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        CancelModals();
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            form.Dispose();
                        }
                        done.Set();
                    }
                });
                done.Wait();
            }
            failure?.Throw();
        }

        /// <summary>
        /// Stops answering modal windows: the handlers still waiting are dropped.
        /// </summary>
        public static void CancelModals()
        {
            modalTimers.ForEach(timer => timer.Dispose());
            modalTimers.Clear();
        }

        /// <summary>
        /// Pumps messages until the condition holds; fails after the timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20, string what = "condition", Form1 form = null)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Timed out waiting for " + what + (form == null ? "" : "; status: " + form.statusTextBox.Text));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Answers the next modal window that opens after this call: the handler gets it and
        /// closes it (or clicks in it). The returned list collects the texts of the windows seen.
        /// </summary>
        public static List<string> OnModal(Action<Form> handler, int count = 1, List<string> seen = null)
        {
            seen = seen ?? new List<string>();
            // Mono keeps a hidden file dialog window for reuse, so only the windows visible now
            // count as known.
            HashSet<Form> known = new HashSet<Form>(Application.OpenForms.Cast<Form>().Where(f => f.Visible));
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            modalTimers.Add(timer);
            timer.Tick += (sender, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !known.Contains(f) && f.Visible && f.Modal);
                if (modal == null)
                    return;
                known.Add(modal);
                // A message box draws its text itself, so its string fields are read too.
                IEnumerable<string> fields = modal.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(modal));
                seen.Add(string.Join(" ", AllControls(modal).Select(c => c.Text).Concat(fields).Prepend(modal.Text)));
                handler(modal);
                if (--count == 0)
                    timer.Dispose();
            };
            timer.Start();
            return seen;
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).Invoke(target, args);
        }

        /// <summary>
        /// Waits for a task while pumping messages, so its continuations on the UI thread run.
        /// </summary>
        public static void Await(Task task)
        {
            WaitFor(() => task.IsCompleted, 30, "task");
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Builds and shows the main window as Program.Main does; its Load runs RetrieveSystemInfo.
        /// </summary>
        public static Form1 ShowMainWindow()
        {
            Form1 form = NewMainWindow();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Builds the main window without showing it; uploads go to the listener on this machine.
        /// </summary>
        public static Form1 NewMainWindow()
        {
            Environment.SetEnvironmentVariable("RAMTEST_UPLOAD_URL", UploadListener.Url);
            return new Form1();
        }

        /// <summary>
        /// Runs RetrieveSystemInfo as the window's Load does, and waits for it.
        /// </summary>
        public static void RetrieveSystemInfo(Form1 form)
        {
            Await((Task)Call(form, "RetrieveSystemInfo"));
        }

        /// <summary>
        /// Removes what earlier runs left in the program folder: config, logs and license.bin.
        /// </summary>
        public static void ResetProgramFolder()
        {
            foreach (string path in new[] { "config", "logs" })
            {
                if (Directory.Exists(Path.Combine(BaseDirectory, path)))
                    Directory.Delete(Path.Combine(BaseDirectory, path), true);
            }
            File.Delete(Path.Combine(BaseDirectory, "license.bin"));
        }

        public static void WriteConfig(string name, string text)
        {
            Directory.CreateDirectory(Path.Combine(BaseDirectory, "config"));
            File.WriteAllText(Path.Combine(BaseDirectory, "config", name), text);
        }
    }

    /// <summary>
    /// Stands in for the upload server: answers every POST with 200 and keeps its body.
    /// </summary>
    internal static class UploadListener
    {
        public static readonly ConcurrentQueue<string> Bodies = new ConcurrentQueue<string>();
        public static readonly string Url;

        static UploadListener()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/upload/";
            System.Net.HttpListener listener = new System.Net.HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    System.Net.HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        Bodies.Enqueue(reader.ReadToEnd());
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                }
            });
        }
    }
}
