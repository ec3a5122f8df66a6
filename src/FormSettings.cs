/*
 * Loads the user's routes into a drop-down, preselecting the flagged default, and loads the bulk
 * count into a text box. Save validates the count, writes both values through DbUtility, and then
 * copies them into Globals.domainName and Globals.MaxSMSCount.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// The user's default route and bulk message count.
    /// </summary>
    public class FormSettings : Form
    {
        private Label lblRoute;
        private Label lblBulkCount;
        private ComboBox cmbRoute;
        private TextBox txtBulkCount;
        private Button btnSave;
        private Button btnCancel;

        public FormSettings()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblRoute = new Label { Name = "lblRoute", Text = "Default route", Location = new Point(20, 23), AutoSize = true };
            cmbRoute = new ComboBox { Name = "cmbRoute", Location = new Point(140, 20), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            lblBulkCount = new Label { Name = "lblBulkCount", Text = "Numbers a message", Location = new Point(20, 53), AutoSize = true };
            txtBulkCount = new TextBox { Name = "txtBulkCount", Location = new Point(140, 50), Size = new Size(80, 20) };
            btnSave = new Button { Name = "btnSave", Text = "Save", Location = new Point(230, 85) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(315, 85) };
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblRoute, cmbRoute, lblBulkCount, txtBulkCount, btnSave, btnCancel });
            Name = "FormSettings";
            Text = "Settings";
            AcceptButton = btnSave;
            ClientSize = new Size(410, 125);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += new EventHandler(FormSettings_Load);
        }

        /// <summary>
        /// If several rows have defaultflg 1, the last one stays selected. If none does, nothing is
        /// selected, and Save then passes an empty cmbRoute.Text.
        /// </summary>
        private void FormSettings_Load(object sender, EventArgs e)
        {
            string uid = Properties.Settings.Default.LoginName;
            DataSet ds = DbUtility.getAllDomainDefaultURI(uid);
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    cmbRoute.Items.Add(row["routeURL"].ToString());
                    if (Convert.ToInt32(row["defaultflg"]) == 1)
                    {
                        cmbRoute.SelectedIndex = cmbRoute.Items.Count - 1;
                    }
                }
            }
            txtBulkCount.Text = DbUtility.getDefaultBulkMsgCount(uid).ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            short count;
            // Accepts 1 to 32767 after trimming; "0", "-3", "abc" and "40000" are all rejected.
            if (!short.TryParse(txtBulkCount.Text.Trim(), out count) || count <= 0)
            {
                MessageBox.Show("The bulk message count must be a whole number above 0.", "AllaNex");
                return;
            }
            string uid = Properties.Settings.Default.LoginName;
            string errorMsg;
            // Because of ||, a failed route update skips the count update and shows its error. If
            // the route succeeds but the count fails, the route stays written while the Globals
            // keep their old values.
            if (DbUtility.UpdateDefaultURI(uid, cmbRoute.Text, out errorMsg) != 0 || DbUtility.UpdateMaxBulkMsgCount(uid, count.ToString(), out errorMsg) != 0)
            {
                MessageBox.Show(errorMsg, "AllaNex");
                return;
            }
            Globals.domainName = cmbRoute.Text;
            Globals.MaxSMSCount = count;
            Close();
        }
    }
}
