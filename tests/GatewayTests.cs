/*
 * Checks that sender IDs and the credit balance come from the gateway using the saved login. With
 * a wrong password, credits give the 04 reply and the sender sync returns false.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class GatewayTests : IClassFixture<ProgramFixture>
    {
        [Fact]
        public void SenderIDsAndCreditsComeFromTheAccount()
        {
            Properties.Settings.Default.LoginName = "demo";
            Properties.Settings.Default.LoginPassword = "demo123";

            // The sync stores the fetched IDs where getSenderID reads them back. A defaultflg of
            // "01" marks ALLANX as the default and "00" marks the other.
            Assert.True(clsCommon.syncSenderIDs());
            DataRow[] ids = DbUtility.getSenderID("demo").Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Equal(new[] { "ALLANX", "PROMOS" }, ids.Select(r => (string)r["senderid"]));
            Assert.Equal(new[] { "01", "00" }, ids.Select(r => (string)r["defaultflg"]));
            Assert.Equal("01 - 500", clsCommon.getCredits());

            Properties.Settings.Default.LoginPassword = "wrong";
            Assert.Equal("04 - Invalid login name or password", clsCommon.getCredits());
            Assert.False(clsCommon.syncSenderIDs());
        }
    }
}
