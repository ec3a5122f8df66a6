/*
 * Exercises the main window: the engine that moves outbox rows to sent items, failures and
 * resubmits, running out of credits, deleting rows, statistics, menu dialogs and shutdown. LoginAs
 * signs in and empties the outbox and sent items, so every count starts at zero. Queue writes
 * straight to the outbox through sendMsgToOutBox, bypassing the compose form. Grid hides and shows
 * the window again before reading a grid from it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class MainWindowTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture program;
        private DRABETROMain main;

        public MainWindowTests(ProgramFixture program)
        {
            this.program = program;
        }

        private void LoginAs(string uid, string pwd)
        {
            Assert.Empty(program.Login(uid, pwd));
            main = Program.DRABETROMainForm;
            string errorMsg;
            DbUtility.deleteOutBOXAll(uid, out errorMsg);
            DbUtility.deleteSentItemsAll(uid, out errorMsg);
        }

        private static void Queue(string sid, params string[] numbers)
        {
            // All numbers in one call go into a single outbox row, as long as they fit within
            // MaxSMSCount.
            Assert.StartsWith("01", clsCommon.sendMsgToOutBox(numbers, "0", "Hi", sid, Properties.Settings.Default.LoginName, "", "0", "", "", false));
        }

        private static DataRow[] Outbox()
        {
            return DbUtility.getOutBoxDataTable(Properties.Settings.Default.LoginName).Select("", "MessageID");
        }

        private static long Credits()
        {
            // getCredits answers "01 - N", and Substring(5) drops the five-character "01 - "
            // prefix, so "01 - 500" gives 500.
            return long.Parse(clsCommon.getCredits().Substring(5));
        }

        private DataGridView Grid(string name)
        {
            main.Hide();
            main.Show();
            return Ui.Get<DataGridView>(main, name);
        }

        [Fact]
        public void EngineMovesTheOutboxToSentItems()
        {
            LoginAs("demo", "demo123");
            long credits = Credits();
            Queue("ALLANX", "919811100001", "919811100011");

            Ui.Click(main, "tsbStartEngine");
            // The engine runs in the background, so the test waits for the outbox to empty before
            // stopping it.
            Ui.WaitFor(() => Outbox().Length == 0);
            Ui.Click(main, "tsbStopEngine");
            // The status text keeps the first 15 characters of MessageTo and adds "....". Twelve
            // digits, a comma and "91" make those 15.
            Assert.Equal("Sending to 919811100001,91....", Globals.OutboxSendMobile);

            DataRow sent = Assert.Single(DbUtility.getSentItemDataTable("demo").Rows.Cast<DataRow>());
            Assert.Equal("100", sent["StatusCode"]);
            Assert.Matches("^[0-9]+$", (string)sent["ReportID"]);
            // One row holding two numbers costs two credits, so credits are charged per number,
            // not per row.
            Assert.Equal(credits - 2, Credits());
            Ui.WaitFor(() => ((DataTable)Ui.Get<DataGridView>(main, "dgvSentItems").DataSource).Rows.Count == 1);
        }

        [Fact]
        public void UnknownSenderFailsAndResubmitMarksIt()
        {
            LoginAs("demo", "demo123");
            Queue("NOSUCH", "919811100001");

            Ui.Click(main, "tsbStartEngine");
            // An unknown sender leaves the row in the outbox, marked FAILED, with the gateway's
            // error text in Error Details.
            Ui.WaitFor(() => (string)Outbox()[0]["Message Status"] == "FAILED");
            Ui.Click(main, "tsbStopEngine");
            Assert.Contains("Invalid sender ID", (string)Outbox()[0]["Error Details"]);

            Grid("dgvOutbox").Rows[0].Selected = true;
            // Resubmitting the selected row shows no message and sets its status to RESUBMITTED.
            Assert.Empty(Ui.Click(main, "btnResubmit"));
            Assert.Equal("RESUBMITTED", Outbox()[0]["Message Status"]);
        }

        [Fact]
        public void TooFewCreditsEndTheRunWithLaterRowsQueued()
        {
            LoginAs("short", "short123");
            // The first row holds four numbers and the second one. The run ends on the first row
            // and leaves the second READY, with 3 credits left on the account.
            Queue("ALLANX", "919811100001", "919811100011", "919811100021", "919811100031");
            Queue("ALLANX", "919822200002");

            Globals.smsEngineON = true;
            // Ui.Run calls the send loop directly and collects the messages it shows. The flag is
            // raised only for this call, so no later test finds the engine on.
            List<string> shown = Ui.Run(clsCommon.sendSMSfromOutBOX);
            Globals.smsEngineON = false;

            // The expected text starts with a space and must match exactly.
            Assert.Equal(" Insufficient credits", Assert.Single(shown));
            Assert.Equal(new[] { "FAILED", "READY" }, Outbox().Select(r => (string)r["Message Status"]));
            Assert.Equal(3, Credits());
        }

        [Fact]
        public void DeleteSelectedAndDeleteAllOnBothTabs()
        {
            LoginAs("demo", "demo123");
            Queue("ALLANX", "919811100001");
            Queue("ALLANX", "919811100011");
            Queue("ALLANX", "919811100021");
            string errorMsg;
            DbUtility.insertSentItems("0", "Hi", "919811100001", "ALLANX", "demo", "", "0", "", "", "100", "Sent", "1", out errorMsg);
            DbUtility.insertSentItems("0", "Hi", "919811100011", "ALLANX", "demo", "", "0", "", "", "100", "Sent", "2", out errorMsg);

            DataGridView outbox = Grid("dgvOutbox");
            outbox.ClearSelection();
            outbox.Rows[0].Selected = true;
            // Delete removes only the selected row, taking three rows to two. Delete All then
            // clears the rest.
            Ui.Click(main, "btnDeleteOutbox");
            Assert.Equal(2, Outbox().Length);
            Ui.Click(main, "btnDeleteAllOutbox");
            Assert.Empty(Outbox());

            // The sent items grid lives on the second tab, so that tab is selected before its rows
            // are used.
            Ui.Get<TabControl>(main, "tabMain").SelectedIndex = 1;
            DataGridView sent = Ui.Get<DataGridView>(main, "dgvSentItems");
            sent.ClearSelection();
            sent.Rows[0].Selected = true;
            Ui.Click(main, "btnDeleteSent");
            Assert.Equal(1, DbUtility.getSentItemDataTable("demo").Rows.Count);
            Ui.Click(main, "btnDeleteAllSent");
            Assert.Equal(0, DbUtility.getSentItemDataTable("demo").Rows.Count);
        }

        [Fact]
        public void StatisticsCountOutboxFailedAndSent()
        {
            LoginAs("demo", "demo123");
            Queue("ALLANX", "919811100001", "919811100011");
            Queue("ALLANX", "919822200002", "919822200022", "919822200042");
            string errorMsg;
            // The setup leaves a ready row of two numbers, a failed row of three and one sent
            // item. The counts are checked against 2, 3 and 1 in that order.
            DbUtility.intUpdateQueuedMsg(Outbox()[1]["MessageID"].ToString(), "F", "failed", out errorMsg);
            DbUtility.insertSentItems("0", "Hi", "919811100001", "ALLANX", "demo", "", "0", "", "", "100", "Sent", "1", out errorMsg);

            DataTable stats = (DataTable)Grid("dgvStatistics").DataSource;
            Assert.IsType<Statistics.StatisticsDataTable>(stats);
            Assert.Equal(new[] { 2L, 3L, 1L }, stats.Rows.Cast<DataRow>().Select(r => (long)r["Count"]));
        }

        [Fact]
        public void DialogsOpenedFromTheMenusAreDisposedWhenClosed()
        {
            LoginAs("demo", "demo123");
            // Each menu item opens a modal dialog, so Ui.Click does not return until that dialog
            // closes. A timer finds the open modal form and closes it.
            foreach (string item in new[] { "mnuSendSMS", "mnuImportFile", "mnuSettings", "mnuProxy", "mnuChangePassword", "mnuAbout" })
            {
                Form dialog = null;
                Timer closer = new Timer { Interval = 50 };
                closer.Tick += delegate
                {
                    // The ?? keeps the last dialog found once it has closed and left
                    // Application.OpenForms, so the assertion can still check it after the click
                    // returns.
                    dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal) ?? dialog;
                    dialog?.Close();
                };
                closer.Start();
                Ui.Click(main, item);
                closer.Stop();
                closer.Dispose();
                // In WinForms a form shown with ShowDialog is only hidden by Close, not disposed.
                // This assertion requires the program to dispose each dialog itself.
                Assert.True(dialog.IsDisposed, item);
            }
        }

        [Fact]
        public void ClosingTheMainWindowStopsTheEngineAndEndsTheProgram()
        {
            // A fresh startup form and main window are created here. Closing them cannot disturb
            // the ones the other tests share.
            Globals.startUpForm = new frmStartup();
            Globals.startUpForm.Show();
            DRABETROMain closing = new DRABETROMain();
            closing.Show();
            Globals.smsEngineON = true;

            closing.Close();

            Assert.False(Globals.smsEngineON);
            Assert.True(Globals.startUpForm.IsDisposed);
        }
    }
}
