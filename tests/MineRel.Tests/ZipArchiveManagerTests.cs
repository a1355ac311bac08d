/*
 * Tests ZipArchiveManager.ExecArchive both directly and through ALVERO010Model.OutputZipFile.
 * Every test works in its own temporary folder, which Dispose deletes. The cases cover replacing
 * an old archive, the entry names and order, and the status each failed precondition returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace MineRel.Tests
{
    public class ZipArchiveManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "MineRelZip" + Guid.NewGuid().ToString("N"));

        public ZipArchiveManagerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string MakeFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ErrorReportZipHoldsEveryFileAndReplacesAnOldOne()
        {
            // The old file is plain text, not a zip, so the archive read below can only succeed if
            // it was rewritten.
            string zip = MakeFile("report.zip", "old");
            var files = new List<string> { MakeFile("eeprom.bin", "dump"), MakeFile("tool.log", "log") };

            Assert.Equal(ZipArchiveManager.ArchiveStatus.OUTPUT_FILE_EXISTS, ZipArchiveManager.ExecArchive(zip, files, false));
            // OutputZipFile gives NOERROR on the same existing path, so it replaces the file.
            Assert.Equal(ZipArchiveManager.ArchiveStatus.NOERROR, new ALVERO010Model().OutputZipFile(zip, files));

            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Entries carry only the file names, in the order the files were given.
                Assert.Equal(new[] { "eeprom.bin", "tool.log" }, archive.Entries.Select(e => e.Name));
            }
        }

        [Fact]
        public void MissingFolderOrInputFileGiveTheirStatus()
        {
            var files = new List<string> { MakeFile("a.txt", "a") };
            Assert.Equal(ZipArchiveManager.ArchiveStatus.OUTPUT_DIR_NOT_EXIST,
                ZipArchiveManager.ExecArchive(Path.Combine(dir, "none", "r.zip"), files, false));

            files.Add(Path.Combine(dir, "missing.txt"));
            Assert.Equal(ZipArchiveManager.ArchiveStatus.ARCHIVE_FILE_NOT_FOUND,
                ZipArchiveManager.ExecArchive(Path.Combine(dir, "r.zip"), files, false));
            // The missing input is found before the output is opened, so no partial archive is
            // left behind.
            Assert.False(File.Exists(Path.Combine(dir, "r.zip")));
        }
    }
}
