/*
 * Tests that the infrastructure network history keeps one key per SSID, and that EncryptManager
 * produces random 16-byte IVs and block-sized ciphertexts. The history test deletes the XML file
 * beside the assembly both before and after, because InfraHistoryManager always reads and writes
 * that one path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MineRel.Tests
{
    public class WiFiSetupTests
    {
        [Fact]
        public void NetworkHistoryKeepsOneKeyPerSsid()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(InfraHistoryManager).Assembly.Location), "InfraHistory.xml");
            File.Delete(file);
            try
            {
                // With no file present, the getter returns null instead of an empty history.
                Assert.Null(InfraHistoryManager.InfraHistoryRoot);

                InfraHistoryManager.InfraHistroyWrite("Office", "first-key");
                InfraHistoryManager.InfraHistroyWrite("Home", "home-key");
                // Writing Office again replaces its key in place: the entry keeps its first
                // position ahead of Home.
                InfraHistoryManager.InfraHistroyWrite("Office", "second-key");

                var items = InfraHistoryManager.InfraHistoryRoot.InfraHistoryItem;
                Assert.Equal(new[] { "Office", "Home" }, items.Select(x => x.SSID));
                Assert.Equal(new[] { "second-key", "home-key" }, items.Select(x => x.KEY));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EnterpriseCredentialsAreEncryptedWithAFreshIv()
        {
            byte[] iv = EncryptManager.CreateIV();
            Assert.Equal(16, iv.Length);
            Assert.NotEqual(iv, EncryptManager.CreateIV());

            // The trailing zero byte is part of the input, making 13 bytes.
            byte[] id = Encoding.UTF8.GetBytes("user@example\0");
            byte[] encrypted = EncryptManager.EncryptByteArray(id, iv);
            Assert.Equal(16, encrypted.Length);
            // 13 bytes become 16, while 16 bytes become 32: an input that fills a whole block
            // gains one extra block.
            Assert.Equal(32, EncryptManager.EncryptByteArray(new byte[16], iv).Length);
            Assert.NotEqual(encrypted, EncryptManager.EncryptByteArray(id, EncryptManager.CreateIV()));

            Assert.Null(EncryptManager.EncryptByteArray(new byte[0], iv));
            // Empty input or an 8-byte IV gives null rather than an exception.
            Assert.Null(EncryptManager.EncryptByteArray(id, new byte[8]));
        }
    }
}
