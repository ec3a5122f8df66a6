/*
 * Checks outbox storage and the encryption helper. Queued numbers come back as one READY row
 * carrying their count. chkRecordExist must not leave the database file open, which is measured by
 * counting this process's file descriptors under /proc. Text encrypted as a string, stream, XML
 * document, node or reader must decrypt back to the original.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Mono.Unix.Native;
using Xunit;

namespace AllaNex.DRABETRO.Tests
{
    public class OutboxTests : IClassFixture<ProgramFixture>
    {
        [Fact]
        public void QueuedNumbersComeBackReadyWithTheirCount()
        {
            string[] mobiles = { "919876543210", "919876543220", "919876543230" };
            // "queuer" is used only here, so the single row read back belongs to this test.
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
        public void CheckingForARecordLeavesTheDatabaseClosed()
        {
            string errorMsg;
            DbUtility.insertOutbox("0", "Hi", "919876543210", "ALLANX", "checker", "pwd", "0", "", "", 1, out errorMsg);
            // The count is taken after the insert, so only a handle left open by chkRecordExist
            // can change it.
            int open = OpenDatabaseFiles();

            Assert.True(DbUtility.chkRecordExist("select MSGID from SMS10_QUEDMSGS where userid='checker'"));
            Assert.Equal(open, OpenDatabaseFiles());
        }

        /// <summary>
        /// How many of this process's open files are a database of the program.
        /// </summary>
        private static int OpenDatabaseFiles()
        {
            // Each entry under /proc/self/fd is a symbolic link to an open file. readlink writes
            // its target into the builder and returns a positive length when it succeeds.
            return Directory.GetFiles("/proc/self/fd").Count(fd =>
            {
                StringBuilder target = new StringBuilder(4096);
                return Syscall.readlink(fd, target) > 0 && target.ToString().EndsWith("ALLANEX.MDB");
            });
        }

        [Fact]
        public void ProxyPasswordSurvivesEncryption()
        {
            // Encrypt with no type argument yields a string. Decrypt is told the type of the value
            // to rebuild.
            string cipher = (string)Encryption.Encrypt("s3cret pass");

            Assert.NotNull(cipher);
            Assert.Equal("s3cret pass", Encryption.Decrypt(cipher, typeof(string)));
        }

        [Fact]
        public void EachEncryptedFormDecryptsBack()
        {
            // The document is kept so that it, its root element and a reader over it can each be
            // decrypted.
            XmlDocument document = (XmlDocument)Encryption.Encrypt("s3cret", Encryption.EncryptionType.XmlDocument);

            Assert.Equal("s3cret", Encryption.Decrypt(Encryption.Encrypt("s3cret", Encryption.EncryptionType.Stream), typeof(string), Encryption.EncryptionType.Stream));
            Assert.Equal("s3cret", Encryption.Decrypt(document, typeof(string), Encryption.EncryptionType.XmlDocument));
            Assert.Equal("s3cret", Encryption.Decrypt(document.DocumentElement, typeof(string), Encryption.EncryptionType.XmlNode));
            Assert.Equal("s3cret", Encryption.Decrypt(new XmlNodeReader(document), typeof(string), Encryption.EncryptionType.XmlReader));
        }
    }
}
