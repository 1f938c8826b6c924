/*
 * Generates a header-only .xls import template from an XMLConfig and reads uploaded Excel sheets
 * back into DataTables whose columns are named after each Column's DataField. The constructor
 * fills headCellUnion (DataField to Caption) from TableColumn, and optionally from TableColumn1
 * and TableColumn2. When a list is left out, it is replaced with an empty list on the shared
 * config, so later unions over the three lists only see the included columns. ExcelToBillDataTable
 * is the main read path: it opens the workbook, checks the header row against headCellUnion,
 * builds the column set from that header, and then copies every non-null data row as trimmed text.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using NPOI.HSSF.UserModel;
using NPOI.SS.Format;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    public class SelfImportService : ExcelHelper
    {
        /// <summary>
        /// Shared with the caller, not copied; the constructor may overwrite its TableColumn1 and
        /// TableColumn2, and every later union of the three column lists reads through this
        /// reference.
        /// </summary>
        private XMLConfig _xmlConfig;
        /// <summary>
        /// Builds the DataField-to-Caption map, which all header checks and column lookups use, so
        /// it must run before any read method. Dictionary.Add throws ArgumentException if one
        /// DataField appears twice across the included lists. ExcelType is only compared against
        /// 701001 here; the template file name comes from the config's own ExcelType.
        /// </summary>
        public SelfImportService(XMLConfig config, int ExcelType, bool IsMaterial, bool IsProcedure)
        {
            this.headCellUnion = new Dictionary<string, string>();
            this._xmlConfig = config;
            config.TableColumn.ForEach(delegate (Column item)
            {
                this.headCellUnion.Add(item.DataField, item.Caption);
            });
            if (IsMaterial)
            {
                config.TableColumn1.ForEach(delegate (Column item)
                {
                    this.headCellUnion.Add(item.DataField, item.Caption);
                });
            }
            else
            {
                // Emptying the list on the config keeps material columns out of the generated
                // template and out of the caption lookups in the readers, not just out of
                // headCellUnion.
                config.TableColumn1 = new List<Column>();
            }
            // Procedure columns are included only when all three conditions hold; otherwise
            // TableColumn2 is emptied in the same way as TableColumn1 above.
            if (ExcelType == 701001 && IsProcedure && UserConfigSetting.allowprocessfunction)
            {
                config.TableColumn2.ForEach(delegate (Column item)
                {
                    this.headCellUnion.Add(item.DataField, item.Caption);
                });
            }
            else
            {
                config.TableColumn2 = new List<Column>();
            }
        }

        /// <summary>
        /// Writes BaseDirectory/ImportExcel/&lt;enum field text&gt;.xls holding one sheet, named
        /// after that field text, whose only row is the caption header. The columns follow
        /// TableColumn, then TableColumn1, then TableColumn2, after Union drops entries that are
        /// equal under Column's default equality. It returns true on success; any failure is
        /// rethrown to the caller.
        /// </summary>
        public bool CreateExcelFile()
        {
            ExcelType excelType = this._xmlConfig.ExcelType;
            try
            {
                string fieldText = EnumDescriptionAttribute.GetFieldText(excelType);
                // The directory is taken back out of the combined path, so the ImportExcel folder
                // is created on first use before the file is opened.
                string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportExcel") + "/" + fieldText + ".xls";
                string directoryName = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                HSSFWorkbook wb = new HSSFWorkbook();
                ISheet sheet = wb.CreateSheet(fieldText);
                IRow headerRow = sheet.CreateRow(0);
                // Despite its name, rowIndex is the column position in header row 0, advanced once
                // per Column, so three included columns land in cells 0, 1 and 2.
                int rowIndex = 0;
                (from item in this._xmlConfig.TableColumn.Union<Column>(this._xmlConfig.TableColumn1).Union<Column>(this._xmlConfig.TableColumn2)
                 select item).ToList<Column>().ForEach(delegate (Column item)
                 {
                     // A new style and a new font are created for every column, so setting the
                     // date format or colour on one header cell does not change the others.
                     ICellStyle cellStyle = wb.CreateCellStyle();
                     cellStyle.Alignment = HorizontalAlignment.Center;
                     cellStyle.VerticalAlignment = VerticalAlignment.Center;
                     ICell cell = headerRow.CreateCell(rowIndex);
                     cell.SetCellValue(item.Caption);
                     // Only Columns whose DataType is "dateformat" get the yyyy-MM-dd data format
                     // on their header cell; other DataType values keep the default format.
                     if (item.DataType == "dateformat")
                     {
                         HSSFDataFormat hssf = (HSSFDataFormat)wb.CreateDataFormat();
                         cellStyle.DataFormat = hssf.GetFormat("yyyy-MM-dd");
                     }
                     IFont font = wb.CreateFont();
                     font.FontHeightInPoints = 12.0;
                     font.FontName = "幼圆";
                     // Required columns (IsMustInput) and optional ones get different font colour
                     // indexes, so the template shows which fields must be filled.
                     font.Color = item.IsMustInput ? (short)30 : (short)8;
                     cellStyle.SetFont(font);
                     cell.CellStyle = cellStyle;
                     sheet.AutoSizeColumn(rowIndex);
                     rowIndex++;
                 });
                // FileMode.Create replaces any template already written for the same ExcelType.
                FileStream stream = new FileStream(fileName, FileMode.Create);
                wb.Write(stream);
                stream.Close();
                return true;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Checks that every caption in headcolumn appears somewhere in the header row, whatever
        /// its position; extra header cells are allowed. It throws on the first missing caption and
        /// returns normally when all are found or the list is empty.
        /// </summary>
        public void ExcelTempCheck(ISheet sheet, int headRows, List<string> headcolumn)
        {
            new System.Data.DataTable();
            // The header is the last of the headRows rows, so headRows 1 reads row 0 and headRows
            // 3 reads row 2; headRows 0 or less also reads row 0.
            IRow row = sheet.GetRow((headRows > 0) ? (headRows - 1) : 0);
            int lastCellNum = row.LastCellNum;
            List<ICell> cells = row.Cells;
            using (List<string>.Enumerator enumerator = headcolumn.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    // The lambda captures the loop's current caption, and matching is exact string
                    // equality, so a caption with extra spaces counts as missing.
                    if (cells.FirstOrDefault((ICell c) => c.StringCellValue == item) == null)
                    {
                        throw new Exception("模板不匹配，请不要修改模板样式");
                    }
                }
            }
        }

        /// <summary>
        /// Requires the header row to carry exactly the configured captions, in any order. The
        /// first pass rejects any non-empty header text that is neither a headCellUnion caption nor
        /// 验证结果. The second pass rejects any configured caption that is absent.
        /// ExcelToBillDataTable calls this before GetDataTableHead, and that check is what makes
        /// the caption lookup there succeed.
        /// </summary>
        public void ExcelTemplatesCheck(ISheet sheet, int headRows)
        {
            new System.Data.DataTable();
            IRow row = sheet.GetRow((headRows > 0) ? (headRows - 1) : 0);
            int lastCellNum = row.LastCellNum;
            int cellIndex = row.FirstCellNum;
            // Walks from FirstCellNum up to, but not including, LastCellNum; NPOI's LastCellNum is
            // one past the last cell, so every present cell is visited and gaps come back as null
            // and are skipped.
            while (cellIndex < lastCellNum)
            {
                string str = string.Empty;
                ICell cell = row.GetCell(cellIndex);
                if (cell != null)
                {
                    str = cell.StringCellValue;
                    // An empty header cell or a 验证结果 header is allowed, so a sheet returned with a
                    // validation column can be uploaded again. For example, headers "Code", "",
                    // 验证结果 pass if "Code" is a configured caption.
                    if ((!string.IsNullOrEmpty(str) && (str != "验证结果")) && !this.headCellUnion.Any<KeyValuePair<string, string>>((KeyValuePair<string, string> item) => item.Value == str))
                    {
                        throw new Exception("模板不匹配，请不要修改模板样式");
                    }
                }
                cellIndex++;
            }
            // This reverse check fails when, for example, the config has captions Code and Name
            // but the sheet only has Code.
            foreach (KeyValuePair<string, string> pair in this.headCellUnion)
            {
                if (row.Cells.FirstOrDefault((ICell c) => c.StringCellValue == pair.Value) == null)
                {
                    throw new Exception("模板不匹配，请不要修改模板样式");
                }
            }
        }

        /// <summary>
        /// Reads an uploaded file into a DataTable with one string column per recognised header and
        /// one row per non-null sheet row after the header. A missing or unknown sheetName falls
        /// back to the first sheet. Template mismatches and read errors are thrown to the caller.
        /// </summary>
        public DataTable ExcelToBillDataTable(HttpPostedFile fileInfo, int headRows = 1, string sheetName = null)
        {
            ISheet sheetAt = null;
            DataTable table = new DataTable();
            int startRowIndex = 0;
            try
            {
                int excelEdition = GetExcelEdition(fileInfo.FileName);
                IWorkbook workbook = CreateWorkBook(excelEdition, fileInfo.InputStream);
                // GetExcelEdition and CreateWorkBook come from ExcelHelper; the edition is picked
                // from the file name, so the extension has to match the content.
                if (sheetName != null)
                {
                    sheetAt = workbook.GetSheet(sheetName);
                    if (sheetAt == null)
                    {
                        sheetAt = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheetAt = workbook.GetSheetAt(0);
                }
                if (sheetAt != null)
                {
                    // The check has to come first, because GetDataTableHead calls First() on the
                    // caption lookup and would throw for any header that is not configured.
                    this.ExcelTemplatesCheck(sheetAt, headRows);
                    table = this.GetDataTableHead(sheetAt, headRows);
                    // Data starts right after the header block: headRows 1 makes row 1 the first
                    // data row, and headRows 0 makes row 0 both header and first data row.
                    startRowIndex = (headRows > 0) ? headRows : 0;
                    table = this.GetBillDataTableData(sheetAt, table, startRowIndex);
                }
                return table;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Copies each data row's cells as trimmed text into the columns created by
        /// GetDataTableHead, using the same header row to decide which sheet columns count. Table
        /// columns are filled by position, not by name.
        /// </summary>
        private System.Data.DataTable GetBillDataTableData(ISheet sheet, System.Data.DataTable table, int startRowIndex)
        {
            // The column bound comes from the header row, the row just above the first data row.
            IRow row = sheet.GetRow((startRowIndex > 0) ? (startRowIndex - 1) : 0);
            // The width comes from the header row, so data cells beyond the last header cell are
            // ignored.
            int lastCellNum = row.LastCellNum;
            int lastRowNum = sheet.LastRowNum;
            for (int i = startRowIndex; i <= lastRowNum; i++)
            {
                IRow row2 = sheet.GetRow(i);
                // Rows that NPOI never created are skipped entirely, but a row that exists with
                // only empty cells still adds a row to the table.
                if (row2 != null)
                {
                    System.Data.DataRow row3 = table.NewRow();
                    int cellnum = row.FirstCellNum;
                    int colIndex = 0;
                    while (cellnum < lastCellNum)
                    {
                        // Sheet columns under a blank header cell or the "验证结果" column are
                        // skipped, so validation text from an earlier pass is not copied into the
                        // table. The remaining cells fill the table columns in the order that
                        // GetDataTableHead created them.
                        ICell headCell = row.GetCell(cellnum);
                        string headText = (headCell == null) ? string.Empty : headCell.StringCellValue;
                        if (!string.IsNullOrEmpty(headText) && (headText != "验证结果"))
                        {
                            // A missing data cell leaves that field at the DataRow default. For
                            // headers "A", "", 验证结果, "B", sheet columns 0 and 3 go to table
                            // columns 0 and 1, and a missing cell 3 leaves column 1 unset.
                            if (row2.GetCell(cellnum) != null)
                            {
                                row3[colIndex] = row2.GetCell(cellnum).ToString().Trim();
                            }
                            colIndex++;
                        }
                        cellnum++;
                    }
                    table.Rows.Add(row3);
                }
            }
            return table;
        }

        /// <summary>
        /// Converts sheet rows into table by position: sheet cell i goes to table column i, and
        /// each value is converted according to the DataType of the Column whose DataField equals
        /// that table column's name. Rows start at startRowIndex, and rows that NPOI never created
        /// are skipped. With IsCheck set, only String and DateTime columns get the formula and date
        /// handling; every other type is copied as trimmed text with no numeric parsing.
        /// </summary>
        protected System.Data.DataTable GetDataTableData(ISheet sheet, System.Data.DataTable table, int startRowIndex, bool IsCheck = false)
        {
            // The width is always taken from sheet row 1, whatever startRowIndex is, and table
            // must have at least that many columns.
            int lastCellNum = sheet.GetRow(1).LastCellNum;
            int lastRowNum = sheet.LastRowNum;
            for (int i = startRowIndex; i <= lastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                decimal parsedNumber;
                if (row != null)
                {
                    System.Data.DataRow newRow = table.NewRow();
                    int cellIndex = 0;
                    while (cellIndex < lastCellNum)
                    {
                        // Each table column name must be a DataField in one of the three column
                        // lists, because the lookup dereferences the first match directly.
                        string dataType = (from item in this._xmlConfig.TableColumn.Union<Column>(this._xmlConfig.TableColumn1).Union<Column>(this._xmlConfig.TableColumn2).ToList<Column>()
                                           where item.DataField == table.Columns[cellIndex].ColumnName
                                           select item).FirstOrDefault<Column>().DataType;
                        ICell cell = row.GetCell(cellIndex);
                        // The normal path parses Decimal and Int32 cells into numbers; the IsCheck
                        // path below keeps them as raw text, so values that do not parse can still
                        // be seen.
                        if (!IsCheck)
                        {
                            switch (dataType)
                            {
                                case "System.String":
                                case "System.DateTime":
                                    if (row.GetCell(cellIndex) == null)
                                    {
                                        newRow[cellIndex] = string.Empty;
                                    }
                                    else if (cell.CellType == CellType.Formula)
                                    {
                                        // A formula cell is switched to string type in the loaded
                                        // workbook itself, and its string value is then read.
                                        row.GetCell(cellIndex).SetCellType(CellType.String);
                                        newRow[cellIndex] = row.GetCell(cellIndex).StringCellValue;
                                    }
                                    else if (cell.CellType == CellType.Numeric)
                                    {
                                        // For a date-formatted numeric cell, the stored text is
                                        // what DataFormatter produces for the current culture; the
                                        // other formatter results in this branch are not stored.
                                        if (DateUtil.IsCellDateFormatted(cell))
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            CellFormatter cf = CellFormatType.DATE.Formatter(cell.CellStyle.GetDataFormatString());
                                            DateTime dateCellValue = cell.DateCellValue.Value;
                                            cf.FormatValue(sb, dateCellValue);
                                            cf.SimpleFormat(dateCellValue);
                                            StringBuilder sb2 = new StringBuilder();
                                            cf.SimpleValue(sb2, dateCellValue);
                                            cf.Format(dateCellValue);
                                            new CellDateFormatter(cell.CellStyle.GetDataFormatString()).SimpleFormat(cell.DateCellValue);
                                            string formattedValue = new DataFormatter(CultureInfo.CurrentCulture).FormatCellValue(cell);
                                            newRow[cellIndex] = formattedValue;
                                        }
                                        else
                                        {
                                            newRow[cellIndex] = row.GetCell(cellIndex).ToString();
                                        }
                                    }
                                    else
                                    {
                                        newRow[cellIndex] = row.GetCell(cellIndex).ToString().Trim();
                                    }
                                    break;

                                // A blank cell gives DBNull; text that decimal.TryParse rejects
                                // leaves the field at its default, and a missing cell is also left
                                // unset.
                                case "System.Decimal":
                                    if (row.GetCell(cellIndex) != null)
                                    {
                                        string s = row.GetCell(cellIndex).ToString();
                                        if (!string.IsNullOrWhiteSpace(s))
                                        {
                                            parsedNumber = 0M;
                                            if (decimal.TryParse(s, out parsedNumber))
                                            {
                                                newRow[cellIndex] = parsedNumber;
                                            }
                                        }
                                        else
                                        {
                                            newRow[cellIndex] = DBNull.Value;
                                        }
                                    }
                                    break;

                                // A blank cell gives 0, unlike Decimal, which gives DBNull; text
                                // such as "12.5" fails int.TryParse and leaves the field unset.
                                case "System.Int32":
                                    if (row.GetCell(cellIndex) != null)
                                    {
                                        string cellText = row.GetCell(cellIndex).ToString();
                                        if (string.IsNullOrWhiteSpace(cellText))
                                        {
                                            newRow[cellIndex] = 0;
                                        }
                                        else
                                        {
                                            int result = 0;
                                            if (int.TryParse(cellText, out result))
                                            {
                                                newRow[cellIndex] = result;
                                            }
                                        }
                                    }
                                    break;

                                // Any DataType not listed above, including "dateformat", is stored
                                // as trimmed cell text, with empty string for a missing cell.
                                default:
                                    if (row.GetCell(cellIndex) == null)
                                    {
                                        newRow[cellIndex] = string.Empty;
                                    }
                                    else
                                    {
                                        newRow[cellIndex] = row.GetCell(cellIndex).ToString().Trim();
                                    }
                                    break;
                            }
                        }
                        else if ((dataType == "System.String") || (dataType == "System.DateTime"))
                        {
                            // String and DateTime columns on the IsCheck path are handled exactly
                            // as on the normal path above.
                            if (row.GetCell(cellIndex) == null)
                            {
                                newRow[cellIndex] = string.Empty;
                            }
                            else if (cell.CellType == CellType.Formula)
                            {
                                row.GetCell(cellIndex).SetCellType(CellType.String);
                                newRow[cellIndex] = row.GetCell(cellIndex).StringCellValue;
                            }
                            else if (cell.CellType == CellType.Numeric)
                            {
                                if (DateUtil.IsCellDateFormatted(cell))
                                {
                                    StringBuilder builder3 = new StringBuilder();
                                    CellFormatter formatter2 = CellFormatType.DATE.Formatter(cell.CellStyle.GetDataFormatString());
                                    DateTime time2 = cell.DateCellValue.Value;
                                    formatter2.FormatValue(builder3, time2);
                                    formatter2.SimpleFormat(time2);
                                    StringBuilder builder4 = new StringBuilder();
                                    formatter2.SimpleValue(builder4, time2);
                                    formatter2.Format(time2);
                                    new CellDateFormatter(cell.CellStyle.GetDataFormatString()).SimpleFormat(cell.DateCellValue);
                                    string formattedValue = new DataFormatter(CultureInfo.CurrentCulture).FormatCellValue(cell);
                                    newRow[cellIndex] = formattedValue;
                                }
                                else
                                {
                                    newRow[cellIndex] = row.GetCell(cellIndex).ToString();
                                }
                            }
                            else
                            {
                                newRow[cellIndex] = row.GetCell(cellIndex).ToString().Trim();
                            }
                        }
                        else if (row.GetCell(cellIndex) == null)
                        {
                            newRow[cellIndex] = string.Empty;
                        }
                        else
                        {
                            newRow[cellIndex] = row.GetCell(cellIndex).ToString().Trim();
                        }
                        cellIndex++;
                    }
                    table.Rows.Add(newRow);
                }
            }
            return table;
        }

        /// <summary>
        /// Creates one string column per header cell, named with the DataField whose caption
        /// matches the header text, in the order they appear in the sheet. Empty headers and 验证结果
        /// headers are skipped without adding a column, which is the same rule GetBillDataTableData
        /// uses when pairing sheet cells with table columns.
        /// </summary>
        protected System.Data.DataTable GetDataTableHead(ISheet sheet, int headRows)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            IRow row = sheet.GetRow((headRows > 0) ? (headRows - 1) : 0);
            int lastCellNum = row.LastCellNum;
            int cellIndex = row.FirstCellNum;
            while (cellIndex < lastCellNum)
            {
                string cellValue = string.Empty;
                ICell cell = row.GetCell(cellIndex);
                if (cell != null)
                {
                    cellValue = cell.StringCellValue;
                    if (!string.IsNullOrEmpty(cellValue) && (cellValue != "验证结果"))
                    {
                        // First() throws if no configured caption matches. When two DataFields
                        // share a caption, the one enumerated first in headCellUnion is used; the
                        // same caption appearing twice in the sheet produces a duplicate column
                        // name, which DataColumnCollection.Add rejects.
                        cellValue = (from item in this.headCellUnion
                                     where item.Value == cellValue
                                     select item).First<KeyValuePair<string, string>>().Key;
                        // Every column is typed as string, so the readers store text here whatever
                        // the configured DataType is.
                        DataColumn column = new DataColumn(cellValue, System.Type.GetType("System.String"));
                        table.Columns.Add(column);
                    }
                }
                cellIndex++;
            }
            return table;
        }

        /// <summary>
        /// Builds an empty table with one string column per headCellUnion key, in the dictionary's
        /// enumeration order, without reading any sheet.
        /// </summary>
        private System.Data.DataTable GetDataTablePtype()
        {
            System.Data.DataTable table = new System.Data.DataTable();
            foreach (KeyValuePair<string, string> pair in this.headCellUnion)
            {
                DataColumn column = new DataColumn(pair.Key, System.Type.GetType("System.String"));
                table.Columns.Add(column);
            }
            return table;
        }

        /// <summary>
        /// Fills table by header caption rather than by position. The header is sheet row 1, and
        /// each header cell is matched to a Column by Caption, with the value written to the column
        /// named by that Column's DataField. The same type rules as GetDataTableData apply, without
        /// an IsCheck variant. It expects a cell at every header position up to the width, because
        /// each header cell's ToString() is read.
        /// </summary>
        private System.Data.DataTable GetDataTablePtype(ISheet sheet, System.Data.DataTable table, int startRowIndex)
        {
            // Row 1 supplies both the width and the captions, so this overload assumes the header
            // sits on the second sheet row.
            int lastCellNum = sheet.GetRow(1).LastCellNum;
            int lastRowNum = sheet.LastRowNum;
            for (int i = startRowIndex; i <= lastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                decimal parsedNumber;
                if (row != null)
                {
                    System.Data.DataRow newRow = table.NewRow();
                    for (int j = 0; j < lastCellNum; j++)
                    {
                        ICell headcolumn = sheet.GetRow(1).GetCell(j);
                        Column column = (from item in this._xmlConfig.TableColumn.Union<Column>(this._xmlConfig.TableColumn1).Union<Column>(this._xmlConfig.TableColumn2).ToList<Column>()
                                         where item.Caption == headcolumn.ToString()
                                         select item).FirstOrDefault<Column>();
                        // Header cells with no matching caption, such as 验证结果 or blanks, are
                        // skipped, so extra sheet columns do not need a table column.
                        if (column != null)
                        {
                            string dataType = column.DataType;
                            ICell cell = row.GetCell(j);
                            switch (dataType)
                            {
                                case "System.String":
                                case "System.DateTime":
                                    if (row.GetCell(j) == null)
                                    {
                                        // Writing by DataField name means table must contain a
                                        // column for every matched caption, for example the table
                                        // built by the parameterless GetDataTablePtype.
                                        newRow[column.DataField] = string.Empty;
                                    }
                                    else if (cell.CellType == CellType.Formula)
                                    {
                                        row.GetCell(j).SetCellType(CellType.String);
                                        newRow[column.DataField] = row.GetCell(j).StringCellValue;
                                    }
                                    else if (cell.CellType == CellType.Numeric)
                                    {
                                        if (DateUtil.IsCellDateFormatted(cell))
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            CellFormatter cf = CellFormatType.DATE.Formatter(cell.CellStyle.GetDataFormatString());
                                            DateTime dateCellValue = cell.DateCellValue.Value;
                                            cf.FormatValue(sb, dateCellValue);
                                            cf.SimpleFormat(dateCellValue);
                                            StringBuilder sb2 = new StringBuilder();
                                            cf.SimpleValue(sb2, dateCellValue);
                                            cf.Format(dateCellValue);
                                            new CellDateFormatter(cell.CellStyle.GetDataFormatString()).SimpleFormat(cell.DateCellValue);
                                            string formattedValue = new DataFormatter(CultureInfo.CurrentCulture).FormatCellValue(cell);
                                            newRow[column.DataField] = formattedValue;
                                        }
                                        else
                                        {
                                            newRow[column.DataField] = row.GetCell(j).ToString();
                                        }
                                    }
                                    else
                                    {
                                        newRow[column.DataField] = row.GetCell(j).ToString().Trim();
                                    }
                                    break;

                                case "System.Decimal":
                                    if (row.GetCell(j) != null)
                                    {
                                        string s = row.GetCell(j).ToString();
                                        if (!string.IsNullOrWhiteSpace(s))
                                        {
                                            parsedNumber = 0M;
                                            if (decimal.TryParse(s, out parsedNumber))
                                            {
                                                newRow[column.DataField] = parsedNumber;
                                            }
                                        }
                                        else
                                        {
                                            newRow[column.DataField] = DBNull.Value;
                                        }
                                    }
                                    break;

                                case "System.Int32":
                                    if (row.GetCell(j) != null)
                                    {
                                        string cellText = row.GetCell(j).ToString();
                                        if (string.IsNullOrWhiteSpace(cellText))
                                        {
                                            newRow[column.DataField] = 0;
                                        }
                                        else
                                        {
                                            int result = 0;
                                            if (int.TryParse(cellText, out result))
                                            {
                                                newRow[column.DataField] = result;
                                            }
                                        }
                                    }
                                    break;

                                default:
                                    if (row.GetCell(j) == null)
                                    {
                                        newRow[column.DataField] = string.Empty;
                                    }
                                    else
                                    {
                                        newRow[column.DataField] = row.GetCell(j).ToString().Trim();
                                    }
                                    break;
                            }
                        }
                    }
                    table.Rows.Add(newRow);
                }
            }
            return table;
        }

        /// <summary>
        /// Turns a list of HashObject items into a table by treating each item as a
        /// Dictionary&lt;string, object&gt;. Column names come only from the first item's keys;
        /// each item's values are then written in that item's own enumeration order. Items must
        /// therefore list their keys in the same order and have no more keys than the first. An
        /// empty list fails at list[0], and that exception is rethrown.
        /// </summary>
        public static System.Data.DataTable HashObjectListToDataTable(List<HashObject> list)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            try
            {
                foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)list[0])
                {
                    // DataColumn(name) defaults to string type, so every value is stored as its
                    // string conversion.
                    DataColumn column = new DataColumn(pair.Key);
                    table.Columns.Add(column);
                }
                foreach (HashObject hashObject in list)
                {
                    int columnIndex = 0;
                    System.Data.DataRow row = table.NewRow();
                    // Values are placed by position and not by key, so an item whose keys run in a
                    // different order puts its values under the wrong column names.
                    foreach (KeyValuePair<string, object> valuePair in (Dictionary<string, object>)hashObject)
                    {
                        row[columnIndex] = valuePair.Value;
                        columnIndex++;
                    }
                    table.Rows.Add(row);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return table;
        }


        /// <summary>
        /// Maps DataField to Caption for every included column; it is filled only in the
        /// constructor and read by the header checks, GetDataTableHead and the parameterless
        /// GetDataTablePtype.
        /// </summary>
        private IDictionary<string, string> headCellUnion;
    }
}
