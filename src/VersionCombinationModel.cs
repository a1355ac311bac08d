/*
 * Reads the worksheet named "Sheet1" from an .xlsx workbook with the Open XML SDK and pairs its
 * filled cells, in document order, into driver/firm records. It hands that list to
 * VerCombiManager, which writes it as XML beside the workbook. VersionCombiRead_Xml reloads that
 * XML into the same public list. Each read-and-write call first replaces the list with a fresh
 * one, so earlier results are gone even when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;

namespace MineRel
{
    public class VersionCombinationModel :ModelBase
    {
        private static readonly string VersionCombinationList_Sheet = "Sheet1";

        #region Properties
        public List<VersionCombiData> VersionCombiDataList;
        /// <summary>
        /// A value type, so List.Add stores a copy, and the reader can overwrite its single reused
        /// instance for the next pair.
        /// </summary>
        public struct VersionCombiData
        {
            public string A_Driver;
            public string B_Firm;
        }
        #endregion

        #region Constructor

        public VersionCombinationModel()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the cell text as a user would see it. A shared-string cell holds an index, so
        /// text "3" returns the fourth item of the shared string table. A boolean cell turns "1"
        /// into "TRUE" and anything else into "FALSE". Other types return the raw text. The caller
        /// must make sure CellValue is not null.
        /// </summary>
        private string GetCellValue(WorkbookPart workbookPart, Cell cell)
        {
            string value = cell.CellValue.Text;

            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                // SharedStringTablePart에서 실제 문자열 값을 가져옵니다.
                int ssid = int.Parse(value);
                return workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(ssid).InnerText;
            }
            else if (cell.DataType != null && cell.DataType.Value == CellValues.Boolean)
            {
                // Boolean 데이터 형식인 경우
                return value == "1" ? "TRUE" : "FALSE";
            }

            return value;
        }



        /// <summary>
        /// Returns false when the workbook has no sheets, has no "Sheet1", or anything throws,
        /// since every exception is swallowed. Returns true only after the XML file is written.
        /// </summary>
        public bool VersionCombiRead_and_MakeXml(string xlxsFilePath, string xmlFileName)
        {
            VersionCombiDataList = new List<VersionCombiData>(); ;
            bool isSuccess = false;

            try
            {
                using (SpreadsheetDocument excelDoc = SpreadsheetDocument.Open(xlxsFilePath, false))
                {
                    WorkbookPart wbPart = excelDoc.WorkbookPart;

                    if (wbPart.Workbook.Descendants<Sheet>().Count() == 0)
                        return isSuccess;

                    Sheet sheet= excelDoc.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Where(s => s.Name == VersionCombinationList_Sheet).FirstOrDefault();

                    if (sheet == null)
                        return isSuccess;

                    VersionCombiData data = new VersionCombiData();

                    Worksheet worksheet = ((WorksheetPart)(wbPart.GetPartById(sheet.Id))).Worksheet;
                    int cellCount = 0;
                    // Cells are visited row by row in document order, and cells without a value
                    // are skipped, so pairing follows filled cells, not columns. A1="X", B1="Y"
                    // yields {X, Y}. An odd last value stays pending and is never added.
                    foreach (Cell c in worksheet.Descendants<Cell>())
                    {
                        if (c.CellValue != null)
                        {
                            string value = GetCellValue(wbPart, c);

                            if(cellCount== 0)
                            {
                                data.A_Driver = value;
                                cellCount++;//=1 with cellcount++
                            }
                            else if(cellCount == 1)
                            {
                                data.B_Firm= value;
                                cellCount = 0;//2항목밖에 없으므로 2부터 0으로 초기화
                                VersionCombiDataList.Add(data);
                            }
                        }
                    }
                    ALVEROLogManager.WriteLogDebug("VersionCombinationModel;  VersionCombiRead success");
                }

                string path = Path.Combine(Path.GetDirectoryName(xlxsFilePath), xmlFileName);

                VerCombiManager.VerCombiWrite(VersionCombiDataList, path);

                isSuccess = true;
                ALVEROLogManager.WriteLogDebug("VersionCombinationModel;  VersionCombi MakeXml success");

            }
            catch
            {
            }

            return isSuccess;

        }

        /// <summary>
        /// Passes the field by ref so the loader can replace the list.
        /// </summary>
        public bool VersionCombiRead_Xml(string  path)
        {
            return VerCombiManager.VerCombiLoad(ref VersionCombiDataList, path);
        }
        #endregion
    }
}
