/*
 * Sends the trimmed, URL-encoded login name to the forgotpwd page under Globals.domainName through
 * clsCommon.getURI, then shows whatever text comes back, success or error. The dialog stays open
 * either way, so another name can be tried.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Asks the gateway to send the password of a login name to its registered mobile.
    /// </summary>
    public class frmforgotPwd : Form
    {
        private Label lblLoginName;
        private TextBox txtLoginName;
        private Button btnSubmit;
        private Button btnCancel;

        public frmforgotPwd()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblLoginName = new Label { Name = "lblLoginName", Text = "Login name", Location = new Point(20, 23), AutoSize = true };
            txtLoginName = new TextBox { Name = "txtLoginName", Location = new Point(120, 20), Size = new Size(200, 20) };
            btnSubmit = new Button { Name = "btnSubmit", Text = "Submit", Location = new Point(120, 55) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(245, 55) };
            btnSubmit.Click += new EventHandler(btnSubmit_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblLoginName, txtLoginName, btnSubmit, btnCancel });
            Name = "frmforgotPwd";
            Text = "Forgot Password";
            AcceptButton = btnSubmit;
            ClientSize = new Size(345, 95);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            string strRequest = Globals.domainName + "api/forgotpwd.aspx?sw=smsint&uid=" + HttpUtility.UrlEncode(txtLoginName.Text.Trim());
            MessageBox.Show(clsCommon.getURI(strRequest), "AllaNex");
        }
    }
}
