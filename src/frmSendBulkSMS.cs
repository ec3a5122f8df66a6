/*
 * Queues a bulk message through clsCommon.sendMsgToOutBox and shows the text it returns. On load,
 * the sender ID list is filled from DbUtility.getSenderID for the saved login name. Numbers come
 * either from the text box or from the table that frmImportFile leaves in Globals.dttbl. The state
 * shared with other forms is Globals.dttbl, Globals.mobileColumn, Globals.AddCategory and
 * Globals.UnicodeMsg.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Composes a message for typed or imported numbers and queues it in the outbox; the SMS
    /// engine sends it from there.
    /// </summary>
    public class frmSendBulkSMS : Form
    {
        private Label lblMobileNumbers;
        private Label lblImported;
        private Label lblRejected;
        private Label lblSenderID;
        private Label lblMessage;
        private TextBox txtMobileNumbers;
        private Button btnImport;
        private ComboBox cmbSenderID;
        private RadioButton rdoText;
        private RadioButton rdoFlash;
        private RadioButton rdoUnicode;
        private TextBox txtMessage;
        private CheckBox chkSchedule;
        private DateTimePicker dtpSchedDate;
        private DateTimePicker dtpSchedTime;
        private Button btnSend;
        private Button btnClose;

        public frmSendBulkSMS()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblMobileNumbers = new Label { Name = "lblMobileNumbers", Text = "Mobile numbers (comma or one a line)", Location = new Point(20, 15), AutoSize = true };
            txtMobileNumbers = new TextBox { Name = "txtMobileNumbers", Location = new Point(20, 35), Size = new Size(330, 90), Multiline = true, ScrollBars = ScrollBars.Vertical };
            btnImport = new Button { Name = "btnImport", Text = "Import file...", Location = new Point(360, 35), Size = new Size(100, 23) };
            lblImported = new Label { Name = "lblImported", Location = new Point(360, 65), Size = new Size(110, 60) };
            lblRejected = new Label { Name = "lblRejected", Location = new Point(20, 130), Size = new Size(440, 15), ForeColor = Color.DarkRed };
            lblSenderID = new Label { Name = "lblSenderID", Text = "Sender ID", Location = new Point(20, 153), AutoSize = true };
            cmbSenderID = new ComboBox { Name = "cmbSenderID", Location = new Point(100, 150), Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            rdoText = new RadioButton { Name = "rdoText", Text = "Text", Location = new Point(240, 150), Size = new Size(60, 20), Checked = true };
            rdoFlash = new RadioButton { Name = "rdoFlash", Text = "Flash", Location = new Point(305, 150), Size = new Size(60, 20) };
            rdoUnicode = new RadioButton { Name = "rdoUnicode", Text = "Unicode", Location = new Point(370, 150), Size = new Size(90, 20) };
            lblMessage = new Label { Name = "lblMessage", Text = "Message", Location = new Point(20, 180), AutoSize = true };
            txtMessage = new TextBox { Name = "txtMessage", Location = new Point(20, 200), Size = new Size(440, 90), Multiline = true, ScrollBars = ScrollBars.Vertical };
            chkSchedule = new CheckBox { Name = "chkSchedule", Text = "Schedule for", Location = new Point(20, 302), AutoSize = true };
            dtpSchedDate = new DateTimePicker { Name = "dtpSchedDate", Location = new Point(130, 300), Size = new Size(110, 20), Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd" };
            dtpSchedTime = new DateTimePicker { Name = "dtpSchedTime", Location = new Point(250, 300), Size = new Size(80, 20), Format = DateTimePickerFormat.Custom, CustomFormat = "HH:mm", ShowUpDown = true };
            btnSend = new Button { Name = "btnSend", Text = "Send", Location = new Point(300, 335) };
            btnClose = new Button { Name = "btnClose", Text = "Close", Location = new Point(385, 335) };
            btnImport.Click += new EventHandler(btnImport_Click);
            btnSend.Click += new EventHandler(btnSend_Click);
            btnClose.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblMobileNumbers, txtMobileNumbers, btnImport, lblImported, lblRejected, lblSenderID, cmbSenderID, rdoText, rdoFlash, rdoUnicode, lblMessage, txtMessage, chkSchedule, dtpSchedDate, dtpSchedTime, btnSend, btnClose });
            Name = "frmSendBulkSMS";
            Text = "Send Bulk SMS";
            ClientSize = new Size(480, 375);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Load += new EventHandler(frmSendBulkSMS_Load);
        }

        private void frmSendBulkSMS_Load(object sender, EventArgs e)
        {
            DataSet ds = DbUtility.getSenderID(Properties.Settings.Default.LoginName);
            // When the DataSet has no tables, the list stays empty and cmbSenderID.Text sends as
            // "".
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    cmbSenderID.Items.Add(row["senderid"].ToString());
                    // defaultflg is compared after its leading zeros are stripped, so "1", "01"
                    // and "001" count but "10" does not. The first row is selected while nothing
                    // is, so without a flagged row the first ID stays chosen, and with several
                    // flagged rows the last one wins.
                    if (row["defaultflg"].ToString().TrimStart('0') == "1" || cmbSenderID.SelectedIndex < 0)
                    {
                        cmbSenderID.SelectedIndex = cmbSenderID.Items.Count - 1;
                    }
                }
            }
            ShowImported();
        }

        private void ShowImported()
        {
            // Blank until an import has set Globals.dttbl; afterwards it shows the row count and
            // the column named by Globals.mobileColumn.
            lblImported.Text = Globals.dttbl == null ? "" : Globals.dttbl.Rows.Count + " rows imported, column " + Globals.mobileColumn;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // The import dialog sits in Globals.AddCategory while shown and is disposed on return.
            // The label is then refreshed because Globals.dttbl may have changed.
            using (Globals.AddCategory = new frmImportFile())
                Globals.AddCategory.ShowDialog(this);
            ShowImported();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (txtMessage.Text.Trim() == "")
            {
                MessageBox.Show("Please enter the message.", "AllaNex");
                return;
            }
            // A one-element array holding "" ensures that, with nothing typed and nothing
            // imported, element 0 exists and an empty list is passed on.
            string[] strMobileToSendarr = new string[] { "" };
            lblRejected.Text = "";
            // Typed numbers take precedence, so the imported table is used only when the box is
            // empty.
            if (txtMobileNumbers.Text.Trim() != "")
            {
                // splitMobileNumbers returns the rejected entries as text, which is shown in red,
                // and returns the accepted ones through the out array.
                string rejected = clsCommon.splitMobileNumbers(txtMobileNumbers.Text.Trim(), out strMobileToSendarr);
                if (rejected != "")
                {
                    lblRejected.Text = "Rejected: " + rejected;
                }
            }
            else if (Globals.dttbl != null)
            {
                clsCommon.splitMobileNumbersfromDatatable(out strMobileToSendarr);
            }
            // A split can leave element 0 null, and it is turned into "" before the array is
            // passed on.
            if (strMobileToSendarr[0] == null)
            {
                strMobileToSendarr[0] = "";
            }
            // Type codes are "0" for text, "1" for flash and "2" for Unicode; Text is checked when
            // the form opens.
            string smsType = rdoFlash.Checked ? "1" : (rdoUnicode.Checked ? "2" : "0");
            string msg = txtMessage.Text;
            // For Unicode the converted text is both sent and kept in Globals.UnicodeMsg.
            if (rdoUnicode.Checked)
            {
                Globals.UnicodeMsg = clsCommon.ConvertToUnicode(msg);
                msg = Globals.UnicodeMsg;
            }
            // Without scheduling, sched is "0" and the date and time go as "". With it, the date
            // comes from one picker as yyyy-MM-dd and the time from the other as HH:mm.
            string sched = chkSchedule.Checked ? "1" : "0";
            string scheddt = chkSchedule.Checked ? dtpSchedDate.Value.ToString("yyyy-MM-dd") : "";
            string schedtime = chkSchedule.Checked ? dtpSchedTime.Value.ToString("HH:mm") : "";
            // The saved login name and password go with the message, and the dialog stays open
            // after sending.
            MessageBox.Show(clsCommon.sendMsgToOutBox(strMobileToSendarr, smsType, msg, cmbSenderID.Text, Properties.Settings.Default.LoginName, Properties.Settings.Default.LoginPassword, sched, scheddt, schedtime, true), "AllaNex");
        }
    }
}
