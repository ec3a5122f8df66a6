using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AllaNex.Gateway;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AllaNex.DRABETRO.Tests
{
    /// <summary>
    /// What the program holds at its start, for each test class: a new database file, the
    /// gateway stand-in on a free port with the accounts in data/accounts.txt, the proxy
    /// settings saved through frmProxy to point at it, and the main window.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public readonly GatewayServer Gateway;

        public ProgramFixture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "drabetro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Globals.conStr = "Provider=Microsoft.Jet.OLEDB.4.0;data source=" + dir + "\\ALLANEX.MDB;Jet OLEDB:database Password=test;";
            Globals.domainName = "http://www.bulkmessaging.example/";
            Globals.MaxSMSCount = 100;
            Globals.dttbl = null;
            Globals.smsEngineON = false;
            Properties.Settings.Default.Reset();
            Gateway = new GatewayServer(0, Data("accounts.txt"));
            Gateway.Start();
            SaveProxy(GatewayServer.ProxyPassword);
            Program.DRABETROMainForm = new DRABETROMain();
        }

        /// <summary>
        /// A file of tests/data, copied beside the test assembly.
        /// </summary>
        public static string Data(string file)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "data", file);
        }

        public void SaveProxy(string password)
        {
            Form form = new frmProxy();
            Ui.Text(form, "txtHost", "127.0.0.1");
            Ui.Text(form, "txtPort", Gateway.Port.ToString());
            Ui.Text(form, "txtUserName", GatewayServer.ProxyUser);
            Ui.Text(form, "txtPassword", password);
            Ui.Click(form, "btnSave");
        }

        /// <summary>
        /// Logs in as the program does at its start, through frmLogin.
        /// </summary>
        public List<string> Login(string uid, string pwd)
        {
            Globals.LoginForm = new frmLogin();
            Ui.Text(Globals.LoginForm, "txtLoginName", uid);
            Ui.Text(Globals.LoginForm, "txtPassword", pwd);
            return Ui.Click(Globals.LoginForm, "btnLogin");
        }

        public void Dispose()
        {
            Globals.smsEngineON = false;
            Gateway.Stop();
            Program.DRABETROMainForm.Dispose();
        }
    }

    /// <summary>
    /// Drives a form's named controls as a user would; every message box that a click shows is
    /// read and closed.
    /// </summary>
    public static class Ui
    {
        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Text(object form, string name, string text)
        {
            Get<Control>(form, name).Text = text;
        }

        public static List<string> Click(object form, string name)
        {
            Form owner = (Form)form;
            if (!owner.Visible)
            {
                owner.Show();
            }
            object item = Get<object>(form, name);
            if (item is ToolStripItem)
            {
                return Run(((ToolStripItem)item).PerformClick);
            }
            return Run(((Button)item).PerformClick);
        }

        /// <summary>
        /// Runs the action and returns the text of each message box it showed, closing each.
        /// </summary>
        public static List<string> Run(Action action)
        {
            List<string> shown = new List<string>();
            Timer closer = new Timer { Interval = 50 };
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
            action();
            closer.Stop();
            closer.Dispose();
            return shown;
        }

        /// <summary>
        /// Lets the message loop run until the condition holds, for at most 30 seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
