/*
 * Checks the proxy settings. The saved password is stored encrypted, and credit requests go
 * through the proxy, so a wrong proxy password surfaces a 407. Long passwords still round-trip,
 * and a port containing letters saves nothing. The constructor sets the demo login that the credit
 * calls use.
 */
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class ProxyTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture program;

        public ProxyTests(ProgramFixture program)
        {
            this.program = program;
            Properties.Settings.Default.LoginName = "demo";
            Properties.Settings.Default.LoginPassword = "demo123";
        }

        [Fact]
        public void SavedProxyCarriesRequestsWithItsPasswordEncrypted()
        {
            Assert.True(Properties.Settings.Default.proxypwdEncrypt);
            Assert.NotEqual("gateway-pass", Properties.Settings.Default.proxyPassword);
            Assert.Equal("01 - 500", clsCommon.getCredits());

            // Saves a wrong proxy password. The finally block puts back the right one, so requests
            // in other tests still pass the proxy.
            program.SaveProxy("wrong-pass");
            try
            {
                Assert.Contains("407", clsCommon.getCredits());

                // Longer than one RSA block once serialized.
                string longPassword = new string('p', 300);
                program.SaveProxy(longPassword);
                Assert.Equal(longPassword, Encryption.Decrypt(Properties.Settings.Default.proxyPassword, typeof(string)));
            }
            finally
            {
                program.SaveProxy("gateway-pass");
            }
        }

        [Fact]
        public void PortThatIsNotAWholeNumberSavesNothing()
        {
            frmProxy form = new frmProxy();
            Ui.Text(form, "txtHost", "proxy.elsewhere.example");
            Ui.Text(form, "txtPort", "80a");

            // The port "80a" is refused with one message, and the host keeps its earlier value,
            // which shows nothing was saved.
            Assert.Single(Ui.Click(form, "btnSave"));
            Assert.Equal("127.0.0.1", Properties.Settings.Default.ProxyHostname);
        }
    }
}
