/*
 * Checks the old password against the saved one and the new entry against its confirmation, both
 * after trimming. It then sends the change to the changepwd endpoint under Globals.domainName.
 * Only a reply starting with "01" replaces and saves the stored password; the raw reply is shown
 * in every case that reaches the server.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Changes the gateway password of the logged-in user and saves the new one.
    /// </summary>
    public class frmChangePassword : Form
    {
        private Label lblOldPassword;
        private Label lblNewPassword;
        private Label lblConfirmPassword;
        private TextBox txtOldPassword;
        private TextBox txtNewPassword;
        private TextBox txtConfirmPassword;
        private Button btnChange;
        private Button btnCancel;

        public frmChangePassword()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblOldPassword = new Label { Name = "lblOldPassword", Text = "Old password", Location = new Point(20, 23), AutoSize = true };
            txtOldPassword = new TextBox { Name = "txtOldPassword", Location = new Point(140, 20), Size = new Size(180, 20), PasswordChar = '*' };
            lblNewPassword = new Label { Name = "lblNewPassword", Text = "New password", Location = new Point(20, 53), AutoSize = true };
            txtNewPassword = new TextBox { Name = "txtNewPassword", Location = new Point(140, 50), Size = new Size(180, 20), PasswordChar = '*' };
            lblConfirmPassword = new Label { Name = "lblConfirmPassword", Text = "Confirm password", Location = new Point(20, 83), AutoSize = true };
            txtConfirmPassword = new TextBox { Name = "txtConfirmPassword", Location = new Point(140, 80), Size = new Size(180, 20), PasswordChar = '*' };
            btnChange = new Button { Name = "btnChange", Text = "Change", Location = new Point(140, 115) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(245, 115) };
            btnChange.Click += new EventHandler(btnChange_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblOldPassword, txtOldPassword, lblNewPassword, txtNewPassword, lblConfirmPassword, txtConfirmPassword, btnChange, btnCancel });
            Name = "frmChangePassword";
            Text = "Change Password";
            AcceptButton = btnChange;
            ClientSize = new Size(345, 155);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            // Trimming drops edge spaces, so " abc " matches a saved "abc".
            if (txtOldPassword.Text.Trim() != Properties.Settings.Default.LoginPassword)
            {
                MessageBox.Show("The old password is wrong.", "AllaNex");
                return;
            }
            if (txtNewPassword.Text.Trim() != txtConfirmPassword.Text.Trim())
            {
                MessageBox.Show("The new password and its confirmation differ.", "AllaNex");
                return;
            }
            // Each value is URL-encoded so that characters such as & or + in a password do not
            // split the query.
            string strRequest = Globals.domainName + "api/changepwd.aspx?sw=smsint&uid=" + HttpUtility.UrlEncode(Properties.Settings.Default.LoginName) + "&pwd=" + HttpUtility.UrlEncode(Properties.Settings.Default.LoginPassword) + "&newpwd=" + HttpUtility.UrlEncode(txtNewPassword.Text.Trim());
            string strResp = clsCommon.getURI(strRequest);
            // Any other reply leaves the saved password unchanged.
            if (strResp.StartsWith("01"))
            {
                Properties.Settings.Default.LoginPassword = txtNewPassword.Text.Trim();
                Properties.Settings.Default.Save();
            }
            MessageBox.Show(strResp, "AllaNex");
        }
    }
}
