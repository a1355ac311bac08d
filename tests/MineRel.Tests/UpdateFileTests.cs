/*
 * Tests how UpdateFile parses a firmware file header, how update files sort and compare by
 * version, and how CreateUpdateFiles picks files from the folder named in the registry. Write
 * builds each file in a fresh temporary folder, and xUnit creates a new instance per test, so
 * every test starts with an empty folder that Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace MineRel.Tests
{
    public class UpdateFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "MineRelFirm" + Guid.NewGuid().ToString("N"));

        public UpdateFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes a 256-byte header followed by dataSize zero bytes. The type is at 0, the four
        /// version bytes at 4, the data size at 8, the destination count at 40, and two bytes per
        /// destination from 44. For one destination and 5000 data bytes the file is 5256 bytes
        /// long.
        /// </summary>
        private string Write(string name, ushort type, byte[] version, int dataSize, params byte[][] destinations)
        {
            byte[] data = new byte[256 + dataSize];
            BitConverter.GetBytes(type).CopyTo(data, 0);
            version.CopyTo(data, 4);
            BitConverter.GetBytes(dataSize).CopyTo(data, 8);
            BitConverter.GetBytes(destinations.Length).CopyTo(data, 40);
            for (int i = 0; i < destinations.Length; i++)
            {
                destinations[i].CopyTo(data, 44 + i * 2);
            }
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Fact]
        public void UpdateFileHeaderGivesTypeVersionSizeAndDestinations()
        {
            var file = new UpdateFile(Write("wifi.bin", UpdateFile.FILE_TYPE_WIFI, new byte[] { 1, 2, 3, 4 }, 5000, new byte[] { 0x4A, 0x50 }));
            Assert.Equal(UpdateFileType.WIFI, file.UpdateFileType);
            Assert.Equal("1.2.3.4", file.VersionStr);
            Assert.Equal(5000, file.DataSize);
            Assert.Equal(new[] { new byte[] { 0x4A, 0x50 } }, file.DestinationList);

            // A type the parser does not recognise makes the constructor throw FileFormatException
            // rather than return a partial object.
            Assert.Throws<FileFormatException>(() => new UpdateFile(Write("other.bin", 0x3000, new byte[4], 16)));
        }

        [Fact]
        public void UpdateFilesOrderByTypeThenVersion()
        {
            var files = new[]
            {
                new UpdateFile(Write("m2.bin", UpdateFile.FILE_TYPE_MAIN, new byte[] { 2, 0, 1, 0 }, 16)),
                new UpdateFile(Write("boot.bin", UpdateFile.FILE_TYPE_2ND, new byte[] { 9, 9, 9, 9 }, 16)),
                new UpdateFile(Write("m1.bin", UpdateFile.FILE_TYPE_MAIN, new byte[] { 2, 0, 0, 9 }, 16)),
            }.ToList();
            files.Sort(new UpdateFileCompare());
            Assert.Equal(new[] { "2.0.0.9", "2.0.1.0", "9.9.9.9" }, files.Select(f => f.VersionStr));

            Assert.Equal(1, UpdateFile.Compare(new byte[] { 2, 0, 1, 1 }, files[1]));
            Assert.Equal(0, UpdateFile.Compare(new byte[] { 2, 0, 1, 0 }, files[1]));
            Assert.Equal(-1, UpdateFile.Compare(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, files[0]));
            Assert.Equal("-", new UpdateFile(Write("blank.bin", UpdateFile.FILE_TYPE_MAIN, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 16)).VersionStr);
        }

        [Fact]
        public void FirmwareFolderFromTheRegistryGivesOnlyUpdateFiles()
        {
            Write("main.bin", UpdateFile.FILE_TYPE_MAIN, new byte[] { 1, 0, 0, 0 }, 16);
            Write("main.txt", UpdateFile.FILE_TYPE_MAIN, new byte[] { 1, 0, 0, 1 }, 16);
            // Only main.bin should be listed: main.txt has a valid header but a different
            // extension, and short.bin is shorter than the 256-byte header.
            File.WriteAllBytes(Path.Combine(dir, "short.bin"), new byte[10]);

            // The key path is a private property of RegManager, so reflection reads it. The value
            // is written to the 32-bit view of the machine hive.
            string keyPath = (string)typeof(RegManager).GetProperty("REG_PATH_LOCAL_MACHINE_32_0404", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(keyPath))
            {
                object old = key.GetValue("FirmwarePass");
                key.SetValue("FirmwarePass", dir);
                try
                {
                    var files = UpdateFile.CreateUpdateFiles();
                    Assert.Equal(new[] { "1.0.0.0" }, files.Select(f => f.VersionStr));
                }
                finally
                {
                    // Puts back the earlier folder, or removes the value if there was none, so the
                    // machine's setting outlives the test unchanged.
                    if (old == null) key.DeleteValue("FirmwarePass"); else key.SetValue("FirmwarePass", old);
                }
            }
        }
    }
}
