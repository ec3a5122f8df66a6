/*
 * Requires both fields, sends them to the gateway's login endpoint and lets clsProxy.savesettings
 * judge the reply. On success it saves the credentials, creates default routes for a user who has
 * none, loads the default route and bulk count into Globals, and syncs sender IDs. It then shows
 * the main window. Closing this form closes Globals.startUpForm.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Logs in to the gateway; closing it without logging in ends the program.
    /// </summary>
    public class frmLogin : Form
    {
        private Label lblLoginName;
        private Label lblPassword;
        private TextBox txtLoginName;
        private TextBox txtPassword;
        private Button btnLogin;
        private Button btnCancel;
        private LinkLabel lnkProxy;
        private LinkLabel lnkForgotPassword;
        private LinkLabel lnkRegister;

        public frmLogin()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblLoginName = new Label { Name = "lblLoginName", Text = "Login name", Location = new Point(20, 23), AutoSize = true };
            txtLoginName = new TextBox { Name = "txtLoginName", Location = new Point(120, 20), Size = new Size(200, 20) };
            lblPassword = new Label { Name = "lblPassword", Text = "Password", Location = new Point(20, 53), AutoSize = true };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(120, 50), Size = new Size(200, 20), PasswordChar = '*' };
            btnLogin = new Button { Name = "btnLogin", Text = "Login", Location = new Point(120, 85) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(245, 85) };
            lnkProxy = new LinkLabel { Name = "lnkProxy", Text = "Proxy settings", Location = new Point(20, 125), AutoSize = true };
            lnkForgotPassword = new LinkLabel { Name = "lnkForgotPassword", Text = "Forgot password", Location = new Point(125, 125), AutoSize = true };
            lnkRegister = new LinkLabel { Name = "lnkRegister", Text = "Register", Location = new Point(245, 125), AutoSize = true };
            btnLogin.Click += new EventHandler(btnLogin_Click);
            btnCancel.Click += delegate { Close(); };
            lnkProxy.LinkClicked += delegate
            {
                using (Globals.ProxyForm = new frmProxy())
                    Globals.ProxyForm.ShowDialog(this);
            };
            lnkForgotPassword.LinkClicked += delegate
            {
                using (Globals.ForgotPassword = new frmforgotPwd())
                    Globals.ForgotPassword.ShowDialog(this);
            };
            lnkRegister.LinkClicked += delegate
            {
                using (Globals.RegistrationForm = new frmRegistration())
                    Globals.RegistrationForm.ShowDialog(this);
            };
            Controls.AddRange(new Control[] { lblLoginName, txtLoginName, lblPassword, txtPassword, btnLogin, btnCancel, lnkProxy, lnkForgotPassword, lnkRegister });
            Name = "frmLogin";
            Text = Application.ProductName + " - Login";
            AcceptButton = btnLogin;
            ClientSize = new Size(345, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            FormClosed += delegate { Globals.startUpForm.Close(); };
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string uid = txtLoginName.Text.Trim();
            string pwd = txtPassword.Text.Trim();
            if (uid == "" || pwd == "")
            {
                MessageBox.Show("Please enter the login name and the password.", "AllaNex");
                return;
            }
            // Globals.domainName here still holds whatever it had before login; the user's own
            // default route is loaded only after success.
            string strRequest = Globals.domainName + "api/login.aspx?sw=smsint&uid=" + HttpUtility.UrlEncode(uid) + "&pwd=" + HttpUtility.UrlEncode(pwd);
            string errMsg = "";
            string errnum = "";
            if (!clsProxy.savesettings(clsCommon.getURI(strRequest), ref errMsg, ref errnum))
            {
                // An error number, when one is returned, is shown in place of the message.
                MessageBox.Show(errnum == "" ? errMsg : "Login failed. Error number: " + errnum, "AllaNex");
                return;
            }
            Properties.Settings.Default.LoginName = uid;
            Properties.Settings.Default.LoginPassword = pwd;
            Properties.Settings.Default.Save();
            // A user with no stored routes gets the defaults inserted first, so
            // getDomainDefaultURI has a row to return.
            if (DbUtility.getAllDomainDefaultURI(uid).Tables[0].Rows.Count == 0)
            {
                DbUtility.insertDefaultURIs(uid, out errMsg);
            }
            Globals.domainName = DbUtility.getDomainDefaultURI(uid);
            Globals.MaxSMSCount = DbUtility.getDefaultBulkMsgCount(uid);
            clsCommon.syncSenderIDs();
            // Hide, not Close, because FormClosed would close Globals.startUpForm.
            Hide();
            Program.DRABETROMainForm.Show();
        }
    }
}
