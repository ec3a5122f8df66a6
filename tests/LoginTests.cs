/*
 * Covers signing in, registering, the startup window and password recovery through the program's
 * forms. The fixture's Login returns the messages shown, and an empty list means success. After
 * success the main window is visible and the login window hidden. Tests that log in hide the main
 * window again, so later ones find it hidden.
 */
using System;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class LoginTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture program;

        public LoginTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void LoginReachesTheMainWindow()
        {
            Assert.Empty(program.Login("demo", "demo123"));

            Assert.Equal("demo", Properties.Settings.Default.LoginName);
            Assert.Equal("Promotional", Properties.Settings.Default.LoginTypeString.Trim());
            // Login fills the account's local data, seven route rows and two sender IDs. It also
            // sets the domain and the bulk count of 100 in Globals.
            Assert.Equal(7, DbUtility.getAllDomainDefaultURI("demo").Tables[0].Rows.Count);
            Assert.Equal("http://www.route-one.example/", Globals.domainName);
            Assert.Equal(100, Globals.MaxSMSCount);
            Assert.Equal(2, DbUtility.getSenderID("demo").Tables[0].Rows.Count);
            Assert.True(Program.DRABETROMainForm.Visible);
            Assert.False(Globals.LoginForm.Visible);
            Program.DRABETROMainForm.Hide();
        }

        [Fact]
        public void WrongPasswordOrEmptyFieldGetsAMessage()
        {
            // A wrong password shows the gateway's 04 reply, and an empty password gets one
            // message of its own. In neither case does the main window appear.
            Assert.Contains("04", Assert.Single(program.Login("demo", "nope")));
            Assert.Single(program.Login("demo", ""));
            Assert.False(Program.DRABETROMainForm.Visible);
            Assert.True(Globals.LoginForm.Visible);
        }

        [Fact]
        public void NameRegistersOnceAndThenLogsIn()
        {
            frmRegistration form = new frmRegistration();
            Ui.Text(form, "txtLoginName", "newuser");
            Ui.Text(form, "txtPassword", "newpass");
            Ui.Text(form, "txtMobile", "12345");
            // A five-digit mobile number is refused with a message naming the mobile, so the same
            // form can be retried with a valid one.
            Assert.Contains("mobile", Assert.Single(Ui.Click(form, "btnRegister")));

            Ui.Text(form, "txtMobile", "9876512345");
            Assert.StartsWith("Registration successful", Assert.Single(Ui.Click(form, "btnRegister")));
            // Registration stores a ValidUpto of one year from today in dd/MM/yyyy, compared after
            // Trim.
            Assert.Equal(DateTime.Today.AddYears(1).ToString("dd/MM/yyyy"), Properties.Settings.Default.ValidUpto.Trim());

            form = new frmRegistration();
            Ui.Text(form, "txtLoginName", "newuser");
            Ui.Text(form, "txtMobile", "9876512345");
            // A second registration under the same name gets the 05 reply.
            Assert.Equal("05 - Login name already taken", Assert.Single(Ui.Click(form, "btnRegister")));

            Assert.Empty(program.Login("newuser", "newpass"));
            Program.DRABETROMainForm.Hide();
        }

        [Fact]
        public void StartupShowsTheLoginWindowWhoseClosingEndsTheProgram()
        {
            frmLogin login = new frmLogin();
            Globals.LoginForm = login;
            Globals.startUpForm = new frmStartup();
            Globals.startUpForm.Show();
            // The startup form should hand over to the login window and hide itself. WaitFor keeps
            // checking until both are true.
            Ui.WaitFor(() => login.Visible && !Globals.startUpForm.Visible);

            login.Close();

            // Closing the login window disposes the startup form as well.
            Assert.True(Globals.startUpForm.IsDisposed);
        }

        [Fact]
        public void ForgotPasswordShowsTheGatewayReply()
        {
            frmforgotPwd form = new frmforgotPwd();
            Ui.Text(form, "txtLoginName", "demo");

            Assert.Equal("01 - Password sent to your registered mobile number", Assert.Single(Ui.Click(form, "btnSubmit")));
        }
    }
}
