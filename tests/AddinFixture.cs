using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviTro.Outlook.Lib;
using ZalviTroService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviTro.Outlook.Tests
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    // One add-in a process, as in Outlook: the real Addin in the Outlook stand-in, its library
    // pointed at the service stand-in on 127.0.0.1, settings and log in a temporary folder.
    public class AddinFixture
    {
        public AddinFixture()
        {
            var config = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Set before the add-in is built so its settings and log land in this fresh folder and
            // not in the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);

            // Port 0 lets the system pick a free port; the listener is stopped again so the
            // service can bind that same port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            Port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            Service = new Service(Port, "service-data.json");
            Service.Start();
            Data = JObject.Parse(File.ReadAllText("service-data.json"));

            // Properties.Settings is reached by name through the library's assembly; Default is
            // static, hence GetValue(null).
            var settings = (ApplicationSettingsBase)typeof(Settings).Assembly
                .GetType("ZalviTro.Outlook.Lib.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["NREndpoint"] = new Uri($"http://127.0.0.1:{Port}/server.php");
            var account = Data["accounts"][0];
            // Basic-auth form: username "u" and password "p" give "u:p", stored as "dTpw".
            Credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{account["username"]}:{account["password"]}"));
            Directory.CreateDirectory(Path.Combine(config, "ZalviTro"));
            // With this credential stored, Start must find the user signed in and open no dialog.
            File.WriteAllText(Path.Combine(config, "ZalviTro", "userinfo.ini"), "authinfo=" + Credentials + Environment.NewLine);

            Application = new Outlook.Application("16.0.0.0", "me@zalvitro.test");
            Addin = new Addin(new Factory(), Application);
            // Any dialog Start opens is closed and its title kept, so a sign-in prompt can't block
            // construction.
            StartDialogs = WithDialogs(Addin.Start);
            Addin.Ribbon.PerformLoad();
        }

        public int Port { get; }
        public Service Service { get; }
        public JObject Data { get; }
        public string Credentials { get; }
        public Outlook.Application Application { get; }
        public Addin Addin { get; }
        public List<string> StartDialogs { get; }

        /// <summary>
        /// The inspector's current item; a send replaces it with a new one.
        /// </summary>
        public Outlook.MailItem Mail => (Outlook.MailItem)Application.ActiveInspector().CurrentItem;

        /// <summary>
        /// Single throws when no control, or more than one, has the name.
        /// </summary>
        public T Control<T>(string name) where T : RibbonControl =>
            Addin.Ribbon.Tabs[0].Groups[0].Items.OfType<T>().Single(c => c.Name == name);

        // Runs the action with the given stored credential, then stores the account's again.
        public void WithCredentials(string basicAuthInfo, Action action)
        {
            Settings.BasicAuthInfo = basicAuthInfo;
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so a failing assertion inside the action still leaves the
                // account's credential stored.
                Settings.BasicAuthInfo = Credentials;
            }
        }

        // Runs the action, closing every dialog it opens; gives their titles.
        public static List<string> WithDialogs(Action action)
        {
            var titles = new List<string>();
            // A Forms timer ticks only while messages are pumped, as inside a dialog's modal loop;
            // disposing it stops it once the action returns.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Copied first, since closing a form changes OpenForms.
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    {
                        titles.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return titles;
        }
    }

    /// <summary>
    /// Both test classes share this one fixture and run one test at a time, as they share static
    /// settings and one add-in.
    /// </summary>
    [CollectionDefinition("addin")]
    public class AddinCollection : ICollectionFixture<AddinFixture> { }
}
