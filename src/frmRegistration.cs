/*
 * Registers an account by sending login name, password, name, mobile and e-mail as one query to
 * the register page under Globals.domainName, through clsCommon.getURI.
 * clsProxy.savesettingsValidity judges the reply and fills errMsg on failure. On success the
 * dialog shows Properties.Settings.Default.ValidUpto and closes; on failure it shows errMsg and
 * stays open so the fields can be corrected.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Registers a new account with the gateway; success shows the validity it stored.
    /// </summary>
    public class frmRegistration : Form
    {
        private Label lblLoginName;
        private Label lblPassword;
        private Label lblName;
        private Label lblMobile;
        private Label lblEmail;
        private TextBox txtLoginName;
        private TextBox txtPassword;
        private TextBox txtName;
        private TextBox txtMobile;
        private TextBox txtEmail;
        private Button btnRegister;
        private Button btnCancel;

        public frmRegistration()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblLoginName = new Label { Name = "lblLoginName", Text = "Login name", Location = new Point(20, 23), AutoSize = true };
            txtLoginName = new TextBox { Name = "txtLoginName", Location = new Point(120, 20), Size = new Size(200, 20) };
            lblPassword = new Label { Name = "lblPassword", Text = "Password", Location = new Point(20, 53), AutoSize = true };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(120, 50), Size = new Size(200, 20), PasswordChar = '*' };
            lblName = new Label { Name = "lblName", Text = "Name", Location = new Point(20, 83), AutoSize = true };
            txtName = new TextBox { Name = "txtName", Location = new Point(120, 80), Size = new Size(200, 20) };
            lblMobile = new Label { Name = "lblMobile", Text = "Mobile", Location = new Point(20, 113), AutoSize = true };
            txtMobile = new TextBox { Name = "txtMobile", Location = new Point(120, 110), Size = new Size(200, 20) };
            lblEmail = new Label { Name = "lblEmail", Text = "E-mail", Location = new Point(20, 143), AutoSize = true };
            txtEmail = new TextBox { Name = "txtEmail", Location = new Point(120, 140), Size = new Size(200, 20) };
            btnRegister = new Button { Name = "btnRegister", Text = "Register", Location = new Point(120, 175) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(245, 175) };
            btnRegister.Click += new EventHandler(btnRegister_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblLoginName, txtLoginName, lblPassword, txtPassword, lblName, txtName, lblMobile, txtMobile, lblEmail, txtEmail, btnRegister, btnCancel });
            Name = "frmRegistration";
            Text = "Register";
            AcceptButton = btnRegister;
            ClientSize = new Size(345, 215);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            string mobile;
            // Sending goes ahead only when validateMobile accepts the number, and the request uses
            // the value it returns through out rather than the typed text.
            if (!clsCommon.validateMobile(txtMobile.Text.Trim(), out mobile))
            {
                MessageBox.Show("Please enter a valid mobile number.", "AllaNex");
                return;
            }
            // Every value is URL-encoded, so a space or "&" in a password or name stays inside its
            // own parameter instead of splitting the query.
            string strRequest = Globals.domainName + "api/register.aspx?sw=smsint&uid=" + HttpUtility.UrlEncode(txtLoginName.Text.Trim()) + "&pwd=" + HttpUtility.UrlEncode(txtPassword.Text.Trim()) + "&name=" + HttpUtility.UrlEncode(txtName.Text.Trim()) + "&mobile=" + HttpUtility.UrlEncode(mobile) + "&email=" + HttpUtility.UrlEncode(txtEmail.Text.Trim());
            string errMsg = "";
            if (clsProxy.savesettingsValidity(clsCommon.getURI(strRequest), ref errMsg))
            {
                MessageBox.Show("Registration successful. Valid up to " + Properties.Settings.Default.ValidUpto, "AllaNex");
                Close();
            }
            else
            {
                MessageBox.Show(errMsg, "AllaNex");
            }
        }
    }
}
