/*
 * Drives the bulk-send form through its text boxes and Send button, then checks what lands in the
 * demo account's outbox. The tests cover number cleaning with the 91 prefix, sender and message
 * type, batching by the bulk count, refusal of consecutive runs, Unicode hex with a schedule, and
 * numbers taken from an imported file. The constructor logs in, hides the main window, empties the
 * outbox and clears the imported table, so each test starts from an empty queue. Compose builds a
 * fresh form, Send clicks it and returns the one message shown, and Outbox reads the rows back in
 * queue order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class ComposeTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// Xunit makes a new instance for every test, so this reset runs before each one. Clearing
        /// Globals.dttbl keeps a table imported by an earlier test from supplying numbers when the
        /// number box is left empty.
        /// </summary>
        public ComposeTests(ProgramFixture program)
        {
            Assert.Empty(program.Login("demo", "demo123"));
            Program.DRABETROMainForm.Hide();
            string errorMsg;
            DbUtility.deleteOutBOXAll("demo", out errorMsg);
            Globals.dttbl = null;
        }

        /// <summary>
        /// A new form for each call, so no sender, type or schedule choice carries over from the
        /// previous compose. Only the two text boxes are set here.
        /// </summary>
        private static frmSendBulkSMS Compose(string numbers, string message)
        {
            Globals.SendBulkSMS = new frmSendBulkSMS();
            Globals.SendBulkSMS.Show();
            Ui.Text(Globals.SendBulkSMS, "txtMobileNumbers", numbers);
            Ui.Text(Globals.SendBulkSMS, "txtMessage", message);
            return Globals.SendBulkSMS;
        }

        private static string Send(frmSendBulkSMS form)
        {
            // Ui.Click returns the messages shown during the click. Assert.Single fails unless
            // exactly one was shown, and that text is handed back for the caller's prefix check.
            return Assert.Single(Ui.Click(form, "btnSend"));
        }

        private static DataRow[] Outbox()
        {
            // An empty filter sorted by MessageID gives the rows in queue order, which the array
            // comparisons below depend on.
            return DbUtility.getOutBoxDataTable("demo").Select("", "MessageID");
        }

        [Fact]
        public void TypedNumbersAreQueuedAndRejectsShown()
        {
            // "98765" is too short and is listed as rejected, while "+91 98765 00011" loses its
            // plus sign and spaces. The valid ones gain the 91 prefix, so 9876543210 becomes
            // 919876543210.
            frmSendBulkSMS form = Compose("9876543210,98765,+91 98765 00011", "Hello");
            // Before any choice, the sender box shows ALLANX, the ID that GatewayTests finds
            // flagged 01.
            Assert.Equal("ALLANX", Ui.Get<ComboBox>(form, "cmbSenderID").Text);
            Assert.StartsWith("01", Send(form));
            Assert.Contains("98765,", Ui.Get<Label>(form, "lblRejected").Text);

            // Numbers on separate lines are accepted like comma-separated ones. This compose picks
            // the other sender and Flash, so the two rows differ in every column checked below.
            form = Compose("9811122233" + Environment.NewLine + "9811122299", "Hello again");
            Ui.Get<ComboBox>(form, "cmbSenderID").SelectedItem = "PROMOS";
            Ui.Get<RadioButton>(form, "rdoFlash").Checked = true;
            Assert.StartsWith("01", Send(form));

            DataRow[] rows = Outbox();
            // Each compose yields one row whose MessageTo joins its cleaned numbers with commas.
            Assert.Equal(new[] { "919876543210,919876500011", "919811122233,919811122299" }, rows.Select(r => (string)r["MessageTo"]));
            Assert.Equal(new[] { "ALLANX", "PROMOS" }, rows.Select(r => (string)r["Sender"]));
            Assert.Equal(new[] { "Text", "Flash" }, rows.Select(r => (string)r["MessageType"]));
        }

        [Fact]
        public void NumbersBeyondTheBulkCountMakeOneRowABatch()
        {
            // MaxSMSCount caps the numbers per outbox row. The finally block restores 100, the
            // value LoginTests expects after login, even if the send fails.
            Globals.MaxSMSCount = 2;
            try
            {
                Assert.StartsWith("01", Send(Compose("9811100001,9811100011,9811100021,9811100031,9811100041", "Batch")));
            }
            finally
            {
                Globals.MaxSMSCount = 100;
            }

            // Five numbers with a cap of 2 split into MessageCounts of 2, 2 and 1. That makes
            // three rows, which also becomes the main window's progress bar maximum.
            Assert.Equal(new[] { 2L, 2L, 1L }, Outbox().Select(r => (long)r["MessageCount"]));
            Assert.Equal(3, Ui.Get<ToolStripProgressBar>(Program.DRABETROMainForm, "tspbProgress").Maximum);
        }

        [Fact]
        public void FourConsecutiveNumbersQueueNothing()
        {
            // Four numbers that each rise by one are refused with a 02 reply, and none of them is
            // queued.
            Assert.StartsWith("02 - Continues", Send(Compose("9876543210,9876543211,9876543212,9876543213", "Run")));
            Assert.Empty(Outbox());
        }

        [Fact]
        public void UnicodeMessageIsQueuedAsHexWithItsSchedule()
        {
            frmSendBulkSMS form = Compose("9876543210", "\u0928\u092e");
            Ui.Get<RadioButton>(form, "rdoUnicode").Checked = true;
            Ui.Get<CheckBox>(form, "chkSchedule").Checked = true;
            Ui.Get<DateTimePicker>(form, "dtpSchedDate").Value = new DateTime(2027, 1, 2, 9, 5, 0);
            Ui.Get<DateTimePicker>(form, "dtpSchedTime").Value = new DateTime(2027, 1, 2, 9, 5, 0);
            Assert.StartsWith("01", Send(form));

            DataRow row = Assert.Single(Outbox());
            Assert.Equal("0928092e", row["Message"]);
            Assert.Equal("Unicode", row["MessageType"]);
            // The schedule is kept as ScheduledSMS "Yes" plus separate strings for the date
            // (yyyy-MM-dd) and the time (HH:mm).
            Assert.Equal("Yes", row["ScheduledSMS"]);
            Assert.Equal("2027-01-02", row["ScheduledDate"]);
            Assert.Equal("09:05", row["ScheduledTime"]);
        }

        [Fact]
        public void NoMessageOrNoValidNumberQueuesNothing()
        {
            // A message of only whitespace is refused with a fixed text even when the number is
            // valid.
            Assert.Equal("Please enter the message.", Send(Compose("9876543210", " ")));
            // "12345" leaves no valid number, and so does an empty box with no imported table.
            // Both get a 02 reply and queue nothing.
            Assert.StartsWith("02", Send(Compose("12345", "Hello")));
            Assert.StartsWith("02", Send(Compose("", "Hello")));
            Assert.Empty(Outbox());
        }

        [Fact]
        public void ImportedFileIsQueued()
        {
            // The import dialog is driven without being shown: load the CSV, choose the Mobile
            // column, then confirm. The Send below, with an empty number box, queues the file's
            // numbers.
            Globals.AddCategory = new frmImportFile();
            Ui.Text(Globals.AddCategory, "txtFilePath", ProgramFixture.Data("numbers.csv"));
            Ui.Click(Globals.AddCategory, "btnLoad");
            Ui.Get<ComboBox>(Globals.AddCategory, "cmbColumn").SelectedItem = "Mobile";
            Ui.Click(Globals.AddCategory, "btnOK");

            Assert.StartsWith("01", Send(Compose("", "From the file")));
            // The file's three valid numbers go into one row, each with the 91 prefix.
            Assert.Equal("919876543210,919876500011,919812345678", Assert.Single(Outbox())["MessageTo"]);
        }
    }
}
