/*
 * Starts the timer on load, and its single tick hides this window and shows Globals.LoginForm. The
 * timer is registered in components, which Dispose releases with the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// The splash window that Application.Run holds: it shows the login window a moment after it
    /// appears and then hides, so closing it ends the program.
    /// </summary>
    public class frmStartup : Form
    {
        private IContainer components;
        private Label lblProductName;
        private Timer tmrStartup;

        public frmStartup()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            components = new Container();
            lblProductName = new Label { Name = "lblProductName", Text = Application.ProductName, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 18F, FontStyle.Bold) };
            tmrStartup = new Timer(components) { Interval = 1500 };
            tmrStartup.Tick += new EventHandler(tmrStartup_Tick);
            Controls.Add(lblProductName);
            Name = "frmStartup";
            Text = Application.ProductName;
            ClientSize = new Size(420, 180);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            StartPosition = FormStartPosition.CenterScreen;
            Load += delegate { tmrStartup.Start(); };
        }

        private void tmrStartup_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick run once; left running, it would show the login form
            // again every 1.5 seconds.
            tmrStartup.Stop();
            Hide();
            Globals.LoginForm.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
