/*
 * Checks the settings dialog and password change for a logged-in account. The constructor logs in
 * as demo and hides the main window. Settings builds a new dialog in Globals.SettingsForm, picks a
 * route when one is given and types the bulk count, leaving Save to the caller.
 */
using System.Windows.Forms;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class SettingsTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture program;

        public SettingsTests(ProgramFixture program)
        {
            this.program = program;
            Assert.Empty(program.Login("demo", "demo123"));
            Program.DRABETROMainForm.Hide();
        }

        private static FormSettings Settings(string route, string count)
        {
            Globals.SettingsForm = new FormSettings();
            Globals.SettingsForm.Show();
            // With null the route box keeps what it loaded, so the first assertion reads the saved
            // default.
            if (route != null)
            {
                Ui.Get<ComboBox>(Globals.SettingsForm, "cmbRoute").SelectedItem = route;
            }
            Ui.Text(Globals.SettingsForm, "txtBulkCount", count);
            return Globals.SettingsForm;
        }

        [Fact]
        public void SavedRouteAndCountAreWhatTheProgramUses()
        {
            Assert.Equal("http://www.route-one.example/", Ui.Get<ComboBox>(Settings(null, "100"), "cmbRoute").Text);
            // A valid save updates both the stored values and Globals. MaxSMSCount in Globals is
            // what splits outbox rows, as ComposeTests shows.
            Assert.Empty(Ui.Click(Settings("http://www.route-three.example/", "25"), "btnSave"));

            Assert.Equal("http://www.route-three.example/", DbUtility.getDomainDefaultURI("demo"));
            Assert.Equal(25, DbUtility.getDefaultBulkMsgCount("demo"));
            Assert.Equal("http://www.route-three.example/", Globals.domainName);
            Assert.Equal(25, Globals.MaxSMSCount);

            // A count of 0 and a count that is not a number each show one message. Route and count
            // both stay as saved before, so the route is not saved alone either.
            Assert.Single(Ui.Click(Settings("http://www.route-two.example/", "0"), "btnSave"));
            Assert.Single(Ui.Click(Settings("http://www.route-two.example/", "ten"), "btnSave"));
            Assert.Equal("http://www.route-three.example/", DbUtility.getDomainDefaultURI("demo"));
            Assert.Equal(25, DbUtility.getDefaultBulkMsgCount("demo"));
            Assert.Equal(25, Globals.MaxSMSCount);
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsIn()
        {
            // A separate account is used, so changing its password leaves the demo login that
            // other tests rely on untouched.
            Assert.Empty(program.Login("changer", "old-pass"));
            Globals.changePasswordForm = new frmChangePassword();
            Ui.Text(Globals.changePasswordForm, "txtOldPassword", "not-it");
            Ui.Text(Globals.changePasswordForm, "txtNewPassword", "fresh");
            Ui.Text(Globals.changePasswordForm, "txtConfirmPassword", "fresh");
            // Each failing attempt breaks one field at a time, so the message identifies which
            // check refused it.
            Assert.Equal("The old password is wrong.", Assert.Single(Ui.Click(Globals.changePasswordForm, "btnChange")));
            Ui.Text(Globals.changePasswordForm, "txtOldPassword", "old-pass");
            Ui.Text(Globals.changePasswordForm, "txtConfirmPassword", "frsh");
            Assert.Equal("The new password and its confirmation differ.", Assert.Single(Ui.Click(Globals.changePasswordForm, "btnChange")));

            Ui.Text(Globals.changePasswordForm, "txtConfirmPassword", "fresh");
            Assert.Equal("01 - Password changed", Assert.Single(Ui.Click(Globals.changePasswordForm, "btnChange")));
            Assert.Equal("fresh", Properties.Settings.Default.LoginPassword);
            // After the change the saved LoginPassword holds the new value. The old password now
            // gets the 04 reply and the new one logs in.
            Assert.Contains("04", Assert.Single(program.Login("changer", "old-pass")));
            Assert.Empty(program.Login("changer", "fresh"));
            Program.DRABETROMainForm.Hide();
        }
    }
}
