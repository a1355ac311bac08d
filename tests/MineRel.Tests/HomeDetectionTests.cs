/*
 * Tests three things: parsing of the replies a unit sends over UDP, reading a driver/firmware
 * version table from a spreadsheet into XML and back, and the connectability check built on that
 * table. Reply and DetectReply build raw reply bytes by hand, so these tests pin the byte layout
 * the parsers expect. WriteSheet produces a minimal workbook for the version table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace MineRel.Tests
{
    public class HomeDetectionTests
    {
        /// <summary>
        /// Layout: byte 0 holds the command id, bytes 1–2 the length of what follows them (size -
        /// 3), and bytes 3–6 the result, all in the machine's byte order. For size 92 the length
        /// field is 89.
        /// </summary>
        private static byte[] Reply(UDPManager.Command.ID id, uint result, int size)
        {
            byte[] data = new byte[size];
            data[0] = (byte)id;
            BitConverter.GetBytes((ushort)(size - 3)).CopyTo(data, 1);
            BitConverter.GetBytes(result).CopyTo(data, 3);
            return data;
        }

        /// <summary>
        /// Byte 8 carries the RSSI and bytes 9–11 the colour. The serial starts at byte 12 and the
        /// host name at byte 28. Bytes that are not written stay zero, so an empty host name is all
        /// zeros.
        /// </summary>
        private static byte[] DetectReply(string serial, string hostName)
        {
            byte[] data = Reply(UDPManager.Command.ID.DETECT, 0, 92);
            data[7] = 1;
            data[8] = 57;
            data[9] = 10; data[10] = 20; data[11] = 30;
            Encoding.ASCII.GetBytes(serial).CopyTo(data, 12);
            Encoding.ASCII.GetBytes(hostName).CopyTo(data, 28);
            return data;
        }

        [Fact]
        public void DetectReplyGivesTheUnitAndWhoUsesIt()
        {
            var free = new UDPManager.DetectResponse(DetectReply("SN0001", ""));
            Assert.Equal("SN0001", free.SerialNo);
            Assert.Equal(57, free.Rssi);
            Assert.Equal(new byte[] { 10, 20, 30 }, free.Color);
            // An all-zero host-name field gives an empty string, not null.
            Assert.Equal("", free.HostName);

            Assert.Equal("another-pc", new UDPManager.DetectResponse(DetectReply("SN0003", "another-pc")).HostName);
        }

        [Fact]
        public void HostNameReplyGivesItsResultAndOtherRepliesAreNotDetections()
        {
            // A size of 7 gives a length of 4, which is just the result field.
            Assert.Equal(5u, new UDPManager.Response(Reply(UDPManager.Command.ID.HOSTNAME, 5, 7)).Result);
            // A reply whose first byte is HOSTNAME is rejected as a detection even at the detect
            // length of 92.
            Assert.ThrowsAny<Exception>(() => new UDPManager.DetectResponse(Reply(UDPManager.Command.ID.HOSTNAME, 0, 92)));
        }

        /// <summary>
        /// Builds one sheet named Sheet1 with the rows in the given order. Each cell's text is
        /// stored directly as its value with the String data type, and there is no shared-string
        /// table.
        /// </summary>
        private static void WriteSheet(string path, string[][] rows)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbook = doc.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                WorksheetPart sheetPart = workbook.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                foreach (string[] row in rows)
                {
                    var r = new Row();
                    foreach (string cell in row)
                    {
                        r.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(cell) });
                    }
                    data.Append(r);
                }
                sheetPart.Worksheet = new Worksheet(data);
                // The Sheets element links the workbook to the worksheet part by relationship id;
                // without it the workbook lists no sheet.
                workbook.Workbook.AppendChild(new Sheets()).Append(
                    new Sheet { Id = workbook.GetIdOfPart(sheetPart), SheetId = 1, Name = "Sheet1" });
            }
        }

        [Fact]
        public void VersionCombinationTableFromSpreadsheetDecidesTheMatch()
        {
            // A unique folder per run keeps runs apart, and the finally block removes it even when
            // an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "MineRelVer" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string xlsx = Path.Combine(dir, "table.xlsx");
                WriteSheet(xlsx, new[] { new[] { "1.0.4", "2.1.0" }, new[] { "1.0.5", "2.2.0" } });

                var combination = new VersionCombinationModel();
                // The XML is given only a file name, and the read below finds it in dir, so it
                // lands beside the spreadsheet.
                Assert.True(combination.VersionCombiRead_and_MakeXml(xlsx, "VersionCombinationList.xml"));

                var read = new VersionCombinationModel();
                Assert.True(read.VersionCombiRead_Xml(Path.Combine(dir, "VersionCombinationList.xml")));
                Assert.Equal(combination.VersionCombiDataList, read.VersionCombiDataList);
                // Each row becomes one entry: the second cell of row two, "2.2.0", is that entry's
                // B_Firm.
                Assert.Equal("2.2.0", read.VersionCombiDataList[1].B_Firm);
                Assert.False(read.VersionCombiRead_Xml(Path.Combine(dir, "missing.xml")));

                var model = new ALVERO010Model { DriverVersion_0404 = "1.0.5" };
                var connectState = new ConnectStateModel(null, model, read);
                // Driver 1.0.5 is paired with firmware 2.2.0 in the table, so 2.2.0 passes; 2.1.0
                // belongs to driver 1.0.4 and fails.
                Assert.True(connectState.WiFiConnectable_Version_Comparison("2.2.0"));
                Assert.False(connectState.WiFiConnectable_Version_Comparison("2.1.0"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
