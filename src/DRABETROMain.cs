/*
 * Builds the main window and ties it to a background SMS engine through Globals. Most menu items
 * open a dialog modally, keeping the instance in a Globals field while it is shown. The start
 * button runs a thread that calls clsCommon.sendSMSfromOutBOX every two seconds until
 * Globals.smsEngineON turns false. A one-second timer on the UI thread reads the engine flag, the
 * current mobile and the send progress from Globals, and reloads the outbox, sent items and
 * statistics grids when either refresh flag is set. Button handlers pass the selected MessageID
 * values to DbUtility and then reload the grids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AllaNex.DRABETRO.Statistics;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// The main window: outbox, sent items and statistics tabs, the SMS engine, and the menus that
    /// open every other screen. Closing it stops the engine and ends the program.
    /// </summary>
    public class DRABETROMain : Form
    {
        private IContainer components;
        private MenuStrip mnuMain;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuSendSMS;
        private ToolStripMenuItem mnuImportFile;
        private ToolStripMenuItem mnuExit;
        private ToolStripMenuItem mnuTools;
        private ToolStripMenuItem mnuCredits;
        private ToolStripMenuItem mnuSyncSenderIDs;
        private ToolStripMenuItem mnuSettings;
        private ToolStripMenuItem mnuProxy;
        private ToolStripMenuItem mnuChangePassword;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuAbout;
        private ToolStrip tsEngine;
        private ToolStripButton tsbStartEngine;
        private ToolStripButton tsbStopEngine;
        private TabControl tabMain;
        private TabPage tabOutbox;
        private TabPage tabSentItems;
        private TabPage tabStatistics;
        private DataGridView dgvOutbox;
        private DataGridView dgvSentItems;
        private DataGridView dgvStatistics;
        private FlowLayoutPanel pnlOutbox;
        private FlowLayoutPanel pnlSentItems;
        private Button btnResubmit;
        private Button btnDeleteOutbox;
        private Button btnDeleteAllOutbox;
        private Button btnDeleteSent;
        private Button btnDeleteAllSent;
        private StatusStrip ssMain;
        private ToolStripStatusLabel tsslEngineStatus;
        private ToolStripProgressBar tspbSendProgress;
        private ToolStripProgressBar tspbProgress;
        private ToolStripStatusLabel tsslLoginType;
        private ToolStripStatusLabel tsslValidUpto;
        private System.Windows.Forms.Timer tmrRefresh;
        /// <summary>
        /// Kept so that a second Start while the loop still runs does not create a parallel sender;
        /// being a background thread, it does not keep the process alive.
        /// </summary>
        private Thread engineThread;

        public DRABETROMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tab control is added first so that it is docked last and fills the space left by the
        /// menu, tool and status strips. FormClosed clears the engine flag before closing
        /// Globals.startUpForm, so the engine loop ends after its current pass.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            mnuSendSMS = new ToolStripMenuItem("Send SMS...", null, delegate { using (Globals.SendBulkSMS = new frmSendBulkSMS()) Globals.SendBulkSMS.ShowDialog(this); }) { Name = "mnuSendSMS" };
            mnuImportFile = new ToolStripMenuItem("Import File...", null, delegate { using (Globals.AddCategory = new frmImportFile()) Globals.AddCategory.ShowDialog(this); }) { Name = "mnuImportFile" };
            mnuExit = new ToolStripMenuItem("Exit", null, delegate { Close(); }) { Name = "mnuExit" };
            mnuFile = new ToolStripMenuItem("File", null, new ToolStripItem[] { mnuSendSMS, mnuImportFile, mnuExit }) { Name = "mnuFile" };
            mnuCredits = new ToolStripMenuItem("Check Credits", null, delegate { MessageBox.Show("Credits: " + clsCommon.getCredits(), "AllaNex"); }) { Name = "mnuCredits" };
            mnuSyncSenderIDs = new ToolStripMenuItem("Sync Sender IDs", null, new EventHandler(mnuSyncSenderIDs_Click)) { Name = "mnuSyncSenderIDs" };
            mnuSettings = new ToolStripMenuItem("Settings...", null, delegate { using (Globals.SettingsForm = new FormSettings()) Globals.SettingsForm.ShowDialog(this); }) { Name = "mnuSettings" };
            mnuProxy = new ToolStripMenuItem("Proxy Settings...", null, delegate { using (Globals.ProxyForm = new frmProxy()) Globals.ProxyForm.ShowDialog(this); }) { Name = "mnuProxy" };
            mnuChangePassword = new ToolStripMenuItem("Change Password...", null, delegate { using (Globals.changePasswordForm = new frmChangePassword()) Globals.changePasswordForm.ShowDialog(this); }) { Name = "mnuChangePassword" };
            mnuTools = new ToolStripMenuItem("Tools", null, new ToolStripItem[] { mnuCredits, mnuSyncSenderIDs, mnuSettings, mnuProxy, mnuChangePassword }) { Name = "mnuTools" };
            mnuAbout = new ToolStripMenuItem("About...", null, delegate { using (Globals.aboutForm = new AboutBox()) Globals.aboutForm.ShowDialog(this); }) { Name = "mnuAbout" };
            mnuHelp = new ToolStripMenuItem("Help", null, new ToolStripItem[] { mnuAbout }) { Name = "mnuHelp" };
            mnuMain = new MenuStrip { Name = "mnuMain" };
            mnuMain.Items.AddRange(new ToolStripItem[] { mnuFile, mnuTools, mnuHelp });

            tsbStartEngine = new ToolStripButton("Start SMS Engine", null, new EventHandler(tsbStartEngine_Click)) { Name = "tsbStartEngine" };
            tsbStopEngine = new ToolStripButton("Stop SMS Engine", null, delegate { Globals.smsEngineON = false; }) { Name = "tsbStopEngine" };
            tsEngine = new ToolStrip { Name = "tsEngine" };
            tsEngine.Items.AddRange(new ToolStripItem[] { tsbStartEngine, tsbStopEngine });

            dgvOutbox = NewGrid("dgvOutbox");
            btnResubmit = new Button { Name = "btnResubmit", Text = "Resubmit selected", AutoSize = true };
            btnDeleteOutbox = new Button { Name = "btnDeleteOutbox", Text = "Delete selected", AutoSize = true };
            btnDeleteAllOutbox = new Button { Name = "btnDeleteAllOutbox", Text = "Delete all", AutoSize = true };
            pnlOutbox = new FlowLayoutPanel { Name = "pnlOutbox", Dock = DockStyle.Bottom, AutoSize = true };
            pnlOutbox.Controls.AddRange(new Control[] { btnResubmit, btnDeleteOutbox, btnDeleteAllOutbox });
            tabOutbox = new TabPage("Outbox") { Name = "tabOutbox" };
            tabOutbox.Controls.AddRange(new Control[] { dgvOutbox, pnlOutbox });
            btnResubmit.Click += new EventHandler(btnResubmit_Click);
            btnDeleteOutbox.Click += new EventHandler(btnDeleteOutbox_Click);
            btnDeleteAllOutbox.Click += new EventHandler(btnDeleteAllOutbox_Click);

            dgvSentItems = NewGrid("dgvSentItems");
            btnDeleteSent = new Button { Name = "btnDeleteSent", Text = "Delete selected", AutoSize = true };
            btnDeleteAllSent = new Button { Name = "btnDeleteAllSent", Text = "Delete all", AutoSize = true };
            pnlSentItems = new FlowLayoutPanel { Name = "pnlSentItems", Dock = DockStyle.Bottom, AutoSize = true };
            pnlSentItems.Controls.AddRange(new Control[] { btnDeleteSent, btnDeleteAllSent });
            tabSentItems = new TabPage("Sent Items") { Name = "tabSentItems" };
            tabSentItems.Controls.AddRange(new Control[] { dgvSentItems, pnlSentItems });
            btnDeleteSent.Click += new EventHandler(btnDeleteSent_Click);
            btnDeleteAllSent.Click += new EventHandler(btnDeleteAllSent_Click);

            dgvStatistics = NewGrid("dgvStatistics");
            tabStatistics = new TabPage("Statistics") { Name = "tabStatistics" };
            tabStatistics.Controls.Add(dgvStatistics);
            tabMain = new TabControl { Name = "tabMain", Dock = DockStyle.Fill };
            tabMain.TabPages.AddRange(new TabPage[] { tabOutbox, tabSentItems, tabStatistics });

            tsslEngineStatus = new ToolStripStatusLabel { Name = "tsslEngineStatus", Text = "SMS Engine stopped" };
            tspbSendProgress = new ToolStripProgressBar { Name = "tspbSendProgress" };
            tspbProgress = new ToolStripProgressBar { Name = "tspbProgress" };
            tsslLoginType = new ToolStripStatusLabel { Name = "tsslLoginType" };
            tsslValidUpto = new ToolStripStatusLabel { Name = "tsslValidUpto" };
            ssMain = new StatusStrip { Name = "ssMain" };
            ssMain.Items.AddRange(new ToolStripItem[] { tsslEngineStatus, tspbSendProgress, tspbProgress, tsslLoginType, tsslValidUpto });

            tmrRefresh = new System.Windows.Forms.Timer(components) { Interval = 1000 };
            tmrRefresh.Tick += new EventHandler(tmrRefresh_Tick);

            Controls.AddRange(new Control[] { tabMain, tsEngine, mnuMain, ssMain });
            MainMenuStrip = mnuMain;
            Name = "DRABETROMain";
            Text = Application.ProductName;
            ClientSize = new Size(900, 560);
            StartPosition = FormStartPosition.CenterScreen;
            VisibleChanged += new EventHandler(DRABETROMain_VisibleChanged);
            FormClosed += delegate
            {
                Globals.smsEngineON = false;
                Globals.startUpForm.Close();
            };
        }

        /// <summary>
        /// SelectedIds reads SelectedRows, which fills on a click only because of FullRowSelect.
        /// </summary>
        private static DataGridView NewGrid(string name)
        {
            return new DataGridView { Name = name, Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        }

        /// <summary>
        /// Starts a new count at zero; SetProgValue clamps later values to this maximum.
        /// </summary>
        public void SetProgMaxValue(int max)
        {
            tspbProgress.Maximum = max;
            tspbProgress.Value = 0;
        }

        public void SetProgValue(int value)
        {
            // A ProgressBar throws on a value above its Maximum; with a maximum of 50, a value of
            // 60 shows 50.
            tspbProgress.Value = Math.Min(value, tspbProgress.Maximum);
        }

        /// <summary>
        /// Runs on every show, including the one after login. Hiding the window does not stop the
        /// timer, and calling Start on a running timer changes nothing.
        /// </summary>
        private void DRABETROMain_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                tsslLoginType.Text = Properties.Settings.Default.LoginTypeString;
                // An empty ValidUpto leaves the label blank rather than showing "Valid up to "
                // with nothing after it.
                tsslValidUpto.Text = Properties.Settings.Default.ValidUpto == "" ? "" : "Valid up to " + Properties.Settings.Default.ValidUpto;
                RefreshGrids();
                tmrRefresh.Start();
            }
        }

        /// <summary>
        /// Binds freshly built tables on every call, so the current grid selection is lost. The
        /// statistics rows are Outbox, Failed and Sent Items, and Count is typed long so that it
        /// sorts numerically.
        /// </summary>
        private void RefreshGrids()
        {
            string uid = Properties.Settings.Default.LoginName;
            dgvOutbox.DataSource = DbUtility.getOutBoxDataTable(uid);
            dgvSentItems.DataSource = DbUtility.getSentItemDataTable(uid);
            StatisticsDataTable stats = new StatisticsDataTable();
            stats.Columns.Add("Messages");
            stats.Columns.Add("Count", typeof(long));
            stats.Rows.Add("Outbox", DbUtility.getOutBoxMsgCnt(uid));
            stats.Rows.Add("Failed", DbUtility.getOutBoxErrMsgCnt(uid));
            stats.Rows.Add("Sent Items", DbUtility.getSentItemsCnt(uid));
            dgvStatistics.DataSource = stats;
        }

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            // This is the only place the window reads the engine state; Globals.OutboxSendMobile
            // is appended after the running or stopped text.
            tsslEngineStatus.Text = (Globals.smsEngineON ? "SMS Engine running. " : "SMS Engine stopped. ") + Globals.OutboxSendMobile;
            // Capped at 100, the default Maximum of this bar.
            tspbSendProgress.Value = Math.Min(Globals.SendMsgProgress, 100);
            if (Globals.ShouldRefreshOutBox || Globals.ShouldRefreshSentItems)
            {
                // The flags are cleared before reloading, so a flag that is set again during
                // RefreshGrids is picked up on the next tick.
                Globals.ShouldRefreshOutBox = false;
                Globals.ShouldRefreshSentItems = false;
                RefreshGrids();
            }
        }

        /// <summary>
        /// Runs the outbox on a background thread, again and again while the engine is on; a
        /// thread still alive from an earlier start simply goes on.
        /// </summary>
        private void tsbStartEngine_Click(object sender, EventArgs e)
        {
            // The flag is set before the thread check. Stop only clears the flag, and the loop
            // tests it after each two-second sleep.
            Globals.smsEngineON = true;
            if (engineThread == null || !engineThread.IsAlive)
            {
                engineThread = new Thread(delegate ()
                {
                    while (Globals.smsEngineON)
                    {
                        clsCommon.sendSMSfromOutBOX();
                        Thread.Sleep(2000);
                    }
                });
                engineThread.IsBackground = true;
                engineThread.Start();
            }
        }

        private void mnuSyncSenderIDs_Click(object sender, EventArgs e)
        {
            // Runs on the UI thread, so the window does not respond until the sync returns.
            MessageBox.Show(clsCommon.syncSenderIDs() ? "Sender IDs synchronised." : "Sender IDs could not be synchronised.", "AllaNex");
        }

        /// <summary>
        /// Rows with MessageID 7 and 12 give "7,12"; no selection gives "".
        /// </summary>
        private static string SelectedIds(DataGridView grid)
        {
            string ids = "";
            foreach (DataGridViewRow row in grid.SelectedRows)
            {
                ids += (ids == "" ? "" : ",") + row.Cells["MessageID"].Value;
            }
            return ids;
        }

        /// <summary>
        /// A result other than 0 means failure and shows errorMsg; the grids are reloaded either
        /// way.
        /// </summary>
        private void ShowResult(int result, string errorMsg)
        {
            if (result != 0)
            {
                MessageBox.Show(errorMsg, "AllaNex");
            }
            RefreshGrids();
        }

        private void btnResubmit_Click(object sender, EventArgs e)
        {
            string errorMsg;
            ShowResult(DbUtility.updateMsgStatus(SelectedIds(dgvOutbox), "S", out errorMsg), errorMsg);
        }

        private void btnDeleteOutbox_Click(object sender, EventArgs e)
        {
            string errorMsg;
            ShowResult(DbUtility.DeleteOutBoxMsgs(SelectedIds(dgvOutbox), out errorMsg), errorMsg);
        }

        private void btnDeleteAllOutbox_Click(object sender, EventArgs e)
        {
            string errorMsg;
            // Uses the login name instead of the selection, so every outbox row of that user is
            // deleted.
            ShowResult(DbUtility.deleteOutBOXAll(Properties.Settings.Default.LoginName, out errorMsg), errorMsg);
        }

        private void btnDeleteSent_Click(object sender, EventArgs e)
        {
            string errorMsg;
            ShowResult(DbUtility.DeleteSentMsgs(SelectedIds(dgvSentItems), out errorMsg), errorMsg);
        }

        private void btnDeleteAllSent_Click(object sender, EventArgs e)
        {
            string errorMsg;
            ShowResult(DbUtility.deleteSentItemsAll(Properties.Settings.Default.LoginName, out errorMsg), errorMsg);
        }

        /// <summary>
        /// Only components (which holds the timer) is disposed here; the base class disposes the
        /// child controls.
        /// </summary>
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
