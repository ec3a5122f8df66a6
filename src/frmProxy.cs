/*
 * Lets the user edit the proxy values kept in Properties.Settings.Default. Host, port and user
 * name start from the saved values, but the password box always starts blank. Save checks the
 * port, then writes all four values back and persists them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Proxy host, port, user name and password for every gateway request; the password is
    /// stored encrypted.
    /// </summary>
    public class frmProxy : Form
    {
        private Label lblHost;
        private Label lblPort;
        private Label lblUserName;
        private Label lblPassword;
        private TextBox txtHost;
        private TextBox txtPort;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private Button btnSave;
        private Button btnCancel;

        public frmProxy()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblHost = new Label { Name = "lblHost", Text = "Host", Location = new Point(20, 23), AutoSize = true };
            txtHost = new TextBox { Name = "txtHost", Location = new Point(120, 20), Size = new Size(200, 20), Text = Properties.Settings.Default.ProxyHostname };
            lblPort = new Label { Name = "lblPort", Text = "Port", Location = new Point(20, 53), AutoSize = true };
            txtPort = new TextBox { Name = "txtPort", Location = new Point(120, 50), Size = new Size(80, 20), Text = Properties.Settings.Default.ProxyPort.ToString() };
            lblUserName = new Label { Name = "lblUserName", Text = "User name", Location = new Point(20, 83), AutoSize = true };
            txtUserName = new TextBox { Name = "txtUserName", Location = new Point(120, 80), Size = new Size(200, 20), Text = Properties.Settings.Default.proxyUsername };
            lblPassword = new Label { Name = "lblPassword", Text = "Password", Location = new Point(20, 113), AutoSize = true };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(120, 110), Size = new Size(200, 20), PasswordChar = '*' };
            btnSave = new Button { Name = "btnSave", Text = "Save", Location = new Point(120, 145) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(245, 145) };
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblHost, txtHost, lblPort, txtPort, lblUserName, txtUserName, lblPassword, txtPassword, btnSave, btnCancel });
            Name = "frmProxy";
            Text = "Proxy Settings";
            AcceptButton = btnSave;
            ClientSize = new Size(345, 185);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            int port;
            // The port text is trimmed and must parse as an int: "8080 " passes, while "80a" or ""
            // shows the message and saves nothing, leaving the dialog open.
            if (!int.TryParse(txtPort.Text.Trim(), out port))
            {
                MessageBox.Show("The port must be a whole number.", "AllaNex");
                return;
            }
            Properties.Settings.Default.ProxyHostname = txtHost.Text.Trim();
            Properties.Settings.Default.ProxyPort = port;
            Properties.Settings.Default.proxyUsername = txtUserName.Text.Trim();
            // The password is not trimmed, and it is saved even when empty. Because the box starts
            // blank, saving without retyping it replaces the stored password with an encrypted
            // empty one.
            Properties.Settings.Default.proxyPassword = (string)Encryption.Encrypt(txtPassword.Text);
            Properties.Settings.Default.proxypwdEncrypt = true;
            // Without Save the new values would last only for this run.
            Properties.Settings.Default.Save();
            Close();
        }
    }
}
