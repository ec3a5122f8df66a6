/*
 * Drives the import dialog on a CSV file and a workbook, then checks the numbers taken from the
 * chosen column. Load fills the path, sets the heading flag and clicks Load, expecting no message.
 * Import picks a column and clicks OK, which sets Globals.mobileColumn. It then reads the valid
 * numbers out of the loaded table with splitMobileNumbersfromDatatable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class ImportTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// The cleaned numbers, 91 prefix included, expected from numbers.csv and from the
        /// workbook's first sheet.
        /// </summary>
        private static readonly string[] ValidNumbers = { "919876543210", "919876500011", "919812345678" };

        private static frmImportFile Load(string path, bool headings)
        {
            frmImportFile form = new frmImportFile();
            form.Show();
            Ui.Text(form, "txtFilePath", ProgramFixture.Data(path));
            Ui.Get<CheckBox>(form, "chkHeader").Checked = headings;
            Assert.Empty(Ui.Click(form, "btnLoad"));
            return form;
        }

        private static string[] Import(frmImportFile form, string column)
        {
            Ui.Get<ComboBox>(form, "cmbColumn").SelectedItem = column;
            Assert.Empty(Ui.Click(form, "btnOK"));
            Assert.Equal(column, Globals.mobileColumn);
            string[] numbers;
            clsCommon.splitMobileNumbersfromDatatable(out numbers);
            return numbers;
        }

        [Fact]
        public void CsvGivesItsValidNumbers()
        {
            // With headings, the first line names the columns and 4 rows remain. Without them,
            // that line becomes a fifth row and the columns get names like "Column 1". The header
            // text is not a valid number, so the numbers returned are the same.
            Assert.Equal(ValidNumbers, Import(Load("numbers.csv", true), "Mobile"));
            Assert.Equal(4, Globals.dttbl.Rows.Count);

            Assert.Equal(ValidNumbers, Import(Load("numbers.csv", false), "Column 1"));
            Assert.Equal(5, Globals.dttbl.Rows.Count);
        }

        [Fact]
        public void WorkbookListsItsSheetsAndLoadsTheChosenOne()
        {
            frmImportFile form = Load("numbers.xlsx", true);
            // Sheet names keep their trailing $. Choosing index 1 in the sheet box sets
            // Globals.selectedSheetName straight away, before OK is clicked.
            Assert.Equal(new[] { "Contacts$", "More$" }, Globals.ExcelSheetNames);
            Assert.Equal(ValidNumbers, Import(form, "Mobile"));

            form = Load("numbers.xlsx", true);
            Ui.Get<ComboBox>(form, "cmbSheet").SelectedIndex = 1;
            Assert.Equal("More$", Globals.selectedSheetName);
            Assert.Equal(new[] { "919811122233" }, Import(form, "Phone"));
        }

        [Fact]
        public void EmptyFileGetsAMessage()
        {
            string empty = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(empty, "");
            frmImportFile form = new frmImportFile();
            Ui.Text(form, "txtFilePath", empty);

            // On an empty file, Load and OK each show exactly one message.
            Assert.Single(Ui.Click(form, "btnLoad"));
            Assert.Single(Ui.Click(form, "btnOK"));
        }
    }
}
