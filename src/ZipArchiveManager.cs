/*
 * Checks its preconditions before it opens the output file, then writes each input into a new zip
 * archive as an entry named by its file name alone. Any outcome, including an exception, comes
 * back as an ArchiveStatus rather than being thrown. The checks run in a fixed order: an existing
 * output without overwrite, a missing output folder, then a missing input file. The first check
 * that fails decides the status, and no file is written in that case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace MineRel
{
    /// <summary>
    /// Packs files into one zip archive, each under its own file name.
    /// </summary>
    public static class ZipArchiveManager
    {
        public enum ArchiveStatus
        {
            NOERROR,
            OUTPUT_FILE_EXISTS,
            OUTPUT_DIR_NOT_EXIST,
            ARCHIVE_FILE_NOT_FOUND,
            ARCHIVE_EXEPTION,
        }

        /// <summary>
        /// An existing archive is replaced only when overwrite is true.
        /// </summary>
        public static ArchiveStatus ExecArchive(string outputFilePath, List<string> targetFiles, bool overwrite)
        {
            try
            {
                if (File.Exists(outputFilePath) && !overwrite)
                {
                    return ArchiveStatus.OUTPUT_FILE_EXISTS;
                }
                // GetFullPath comes first so that a bare name such as "r.zip" resolves to the
                // current directory. Without it, the folder name would be empty and the check
                // would fail.
                if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(outputFilePath))))
                {
                    return ArchiveStatus.OUTPUT_DIR_NOT_EXIST;
                }
                foreach (string file in targetFiles)
                {
                    if (!File.Exists(file))
                    {
                        return ArchiveStatus.ARCHIVE_FILE_NOT_FOUND;
                    }
                }

                // FileMode.Create truncates an existing file, which is how an overwrite replaces
                // the old archive.
                using (FileStream stream = new FileStream(outputFilePath, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (string file in targetFiles)
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file));
                    }
                }
                return ArchiveStatus.NOERROR;
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, while the caller only sees
                // ARCHIVE_EXEPTION.
                ALVEROLogManager.WriteLogError("ZipArchiveManager.ExecArchive();  Exception occured >> " + ex.ToString());
                return ArchiveStatus.ARCHIVE_EXEPTION;
            }
        }
    }
}
