using System.Data;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class OutboxTests : IClassFixture<ProgramFixture>
    {
        [Fact]
        public void QueuedNumbersComeBackReadyWithTheirCount()
        {
            string[] mobiles = { "919876543210", "919876543220", "919876543230" };
            string result = clsCommon.sendMsgToOutBox(mobiles, "0", "Hello", "ALLANX", "queuer", "pwd", "0", "", "", false);

            Assert.StartsWith("01", result);
            DataTable outbox = DbUtility.getOutBoxDataTable("queuer");
            Assert.Single(outbox.Rows);
            Assert.Equal("READY", outbox.Rows[0]["Message Status"]);
            Assert.Equal(3L, outbox.Rows[0]["MessageCount"]);
            Assert.Equal("919876543210,919876543220,919876543230", outbox.Rows[0]["MessageTo"]);
            Assert.Equal("Text", outbox.Rows[0]["MessageType"]);
        }

        [Fact]
        public void ProxyPasswordSurvivesEncryption()
        {
            string cipher = (string)Encryption.Encrypt("s3cret pass");

            Assert.NotNull(cipher);
            Assert.Equal("s3cret pass", Encryption.Decrypt(cipher, typeof(string)));
        }
    }
}
