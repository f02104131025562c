using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LicensingManager.Tests
{
    /// <summary>
    /// Keeps the machine's license store (hta.lic) as the tests found it, and empties the
    /// process-wide LicenseMasterFile for each test that asks.
    /// </summary>
    public class StoreBackup : IDisposable
    {
        static readonly string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elmebex", "hta.lic");
        readonly byte[] saved = File.Exists(StorePath) ? File.ReadAllBytes(StorePath) : null;

        public void Dispose()
        {
            if (saved == null)
            {
                File.Delete(StorePath);
            }
            else
            {
                File.WriteAllBytes(StorePath, saved);
            }
        }

        internal static LicenseMasterFile Empty()
        {
            LicenseMasterFile store = LicenseMasterFile.Create();
            store.Clear();
            store.Save();
            return store;
        }

        /// <summary>
        /// A stored entry whose encrypted file holds the given model. Its codes are not valid.
        /// </summary>
        internal static LicenseFileInfo Entry(string key, DateTime? expireDate)
        {
            LicenseFileModel model = new LicenseFileModel { LicenseKey = key, RequestCode = "REQUEST", ActivationCode = "ACTIVATION", ExpireDate = expireDate };
            string json = model.ToJson();
            return new LicenseFileInfo { LicenseKey = key, LicenseFile = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, json) };
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<StoreBackup> { }

    /// <summary>
    /// A server on localhost that answers each path with a set status and body (403 by default)
    /// and records the paths it was asked for and their query values v.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<string> Paths = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> Values = new ConcurrentQueue<string>();
        public readonly Dictionary<string, Tuple<int, string>> Answers = new Dictionary<string, Tuple<int, string>>();
        public string Host { get; }

        public TestServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Host = "localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://" + Host + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath;
                Paths.Enqueue(path);
                if (context.Request.QueryString["v"] != null) Values.Enqueue(context.Request.QueryString["v"]);
                Tuple<int, string> answer;
                if (!Answers.TryGetValue(path, out answer)) answer = Tuple.Create(403, "");
                context.Response.StatusCode = answer.Item1;
                byte[] body = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// Runs window tests on one STA thread, as the program's UI thread, and reads what a click
    /// shows in a modal window.
    /// </summary>
    static class Gui
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Gui()
        {
            // As the programs' starts do under Mono.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Thread thread = new Thread(() => { foreach (Action action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
            Assert.True(done.Wait(120000), "the window test did not finish");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Clicks the control (or raises another of its On... methods) and returns the texts of the modal windows the click opens, one a
        /// line (a message box's message, or a dialog's control texts); null when none opens. Each
        /// is answered with answer, or closed.
        /// </summary>
        public static string Click(Form form, string control, DialogResult answer = DialogResult.None, string method = "OnClick")
        {
            string shown = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                if (modal == null) return;
                FieldInfo message = modal.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                shown = (shown == null ? "" : shown + "\n") + (message != null ? (string)message.GetValue(modal) : Texts(modal));
                if (answer != DialogResult.None) modal.DialogResult = answer; else modal.Close();
            };
            timer.Start();
            object clicked = Field<object>(form, control);
            clicked.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null).Invoke(clicked, new object[] { EventArgs.Empty });
            timer.Stop();
            timer.Dispose();
            return shown;
        }

        static string Texts(Control control)
        {
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(Texts));
        }
    }
}
