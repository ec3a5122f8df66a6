/*
 * Lets the user pick a recipient file, load it into a DataTable and choose the mobile column. CSV
 * files are read at once by DbUtility.GetDataTabletFromCSVFile. Any other extension is opened
 * through the ACE OLE DB provider, whose sheet names fill the sheet list. Choosing a sheet stores
 * its name in Globals.selectedSheetName before calling DbUtility.getDataTable with the stored
 * connection string. Only OK copies the table and column into Globals and returns DialogResult.OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AllaNex.DRABETRO
{
    /// <summary>
    /// Loads recipients from a .csv, .xls or .xlsx file into Globals.dttbl, with the column that
    /// holds the mobile numbers in Globals.mobileColumn.
    /// </summary>
    public class frmImportFile : Form
    {
        private Label lblFilePath;
        private Label lblSheet;
        private Label lblColumn;
        private TextBox txtFilePath;
        private Button btnBrowse;
        private Button btnLoad;
        private CheckBox chkHeader;
        private ComboBox cmbSheet;
        private ComboBox cmbColumn;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// The last table shown, even an empty one; btnOK_Click relies on the column selection to
        /// refuse empty loads.
        /// </summary>
        private DataTable dtImport;
        /// <summary>
        /// Stays empty for CSV files; the sheet handler passes it to DbUtility.getDataTable.
        /// </summary>
        private string excelConStr = "";

        public frmImportFile()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblFilePath = new Label { Name = "lblFilePath", Text = "File", Location = new Point(20, 23), AutoSize = true };
            txtFilePath = new TextBox { Name = "txtFilePath", Location = new Point(120, 20), Size = new Size(250, 20) };
            btnBrowse = new Button { Name = "btnBrowse", Text = "Browse...", Location = new Point(380, 18) };
            chkHeader = new CheckBox { Name = "chkHeader", Text = "First row has column names", Location = new Point(120, 48), AutoSize = true, Checked = true };
            btnLoad = new Button { Name = "btnLoad", Text = "Load", Location = new Point(380, 46) };
            lblSheet = new Label { Name = "lblSheet", Text = "Sheet", Location = new Point(20, 83), AutoSize = true };
            cmbSheet = new ComboBox { Name = "cmbSheet", Location = new Point(120, 80), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            lblColumn = new Label { Name = "lblColumn", Text = "Mobile column", Location = new Point(20, 113), AutoSize = true };
            cmbColumn = new ComboBox { Name = "cmbColumn", Location = new Point(120, 110), Size = new Size(250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(295, 145) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(380, 145) };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnLoad.Click += new EventHandler(btnLoad_Click);
            cmbSheet.SelectedIndexChanged += new EventHandler(cmbSheet_SelectedIndexChanged);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { lblFilePath, txtFilePath, btnBrowse, chkHeader, btnLoad, lblSheet, cmbSheet, lblColumn, cmbColumn, btnOK, btnCancel });
            Name = "frmImportFile";
            Text = "Import File";
            ClientSize = new Size(470, 185);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Recipient files (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtFilePath.Text = dlg.FileName;
                    // Picking a file loads it at once, without pressing Load.
                    btnLoad_Click(sender, e);
                }
            }
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            string path = txtFilePath.Text.Trim();
            cmbSheet.Items.Clear();
            excelConStr = "";
            // The comparison ignores case, so "List.CSV" counts as CSV; every other extension,
            // including typed ones, takes the Excel path.
            if (Path.GetExtension(path).ToLower() == ".csv")
            {
                ShowTable(DbUtility.GetDataTabletFromCSVFile(path, chkHeader.Checked));
                return;
            }
            // With HDR=YES the first row supplies the column names; with NO the provider names the
            // columns F1, F2 and so on.
            excelConStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=\"Excel 12.0;HDR=" + (chkHeader.Checked ? "YES" : "NO") + "\"";
            try
            {
                Globals.ExcelSheetNames = DbUtility.getDataSheetNames(excelConStr);
            }
            catch (Exception exp)
            {
                MessageBox.Show("The file could not be read. " + exp.Message, "AllaNex");
                return;
            }
            cmbSheet.Items.AddRange(Globals.ExcelSheetNames);
            // Selecting index 0 raises SelectedIndexChanged, so the first sheet is shown without
            // another click.
            cmbSheet.SelectedIndex = 0;
        }

        private void cmbSheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            Globals.selectedSheetName = cmbSheet.Text;
            ShowTable(DbUtility.getDataTable(excelConStr));
        }

        /// <summary>
        /// For an empty table the column list stays empty, and btnOK_Click then refuses because no
        /// column is selected.
        /// </summary>
        private void ShowTable(DataTable dt)
        {
            dtImport = dt;
            cmbColumn.Items.Clear();
            if (dt.Rows.Count == 0)
            {
                MessageBox.Show("The file has no data to import.", "AllaNex");
                return;
            }
            foreach (DataColumn column in dt.Columns)
            {
                cmbColumn.Items.Add(column.ColumnName);
            }
            cmbColumn.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (dtImport == null || cmbColumn.SelectedIndex < 0)
            {
                MessageBox.Show("Please load a file and choose the mobile number column.", "AllaNex");
                return;
            }
            Globals.dttbl = dtImport;
            Globals.mobileColumn = cmbColumn.Text;
            // Setting DialogResult lets the caller of ShowDialog see OK; Cancel or closing the
            // window leaves Globals untouched.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
