/*
 * Reads an uploaded Excel file into a DataTable whose column names are field keys rather than
 * header captions. The constructor builds a field-to-caption map from the config. ExcelToDataTable
 * picks the workbook format from the file extension and opens the named sheet or the first one. It
 * then checks that the header row has as many cells as there are configured columns and only known
 * captions. Last, it builds typed columns and copies each data row's cell text.
 * HashObjectListToDataTable is a separate static helper that turns a list of hash objects into a
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

using System.Linq.Expressions;
//Excel操作，需要引用下面两个命名空间，
//手工引用Nuget包NPOI
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Galbenia.Web.Entity;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Serial
{
    public class SerialImport
    {
        /// <summary>
        /// config.TableColumn must be set, and each DataField must be unique, since Dictionary.Add
        /// throws ArgumentException on a duplicate key.
        /// </summary>
        public SerialImport(SerialConfig config)
        {
            _xmlConfig = config;
            headCellUnion = new Dictionary<string, string>();
            config.TableColumn.ForEach(item =>
            {
                headCellUnion.Add(item.DataField, item.Caption);
            });
        }

        /// <summary>
        /// Keyed by DataField with the caption as value, so caption lookups search the values
        /// rather than the keys.
        /// </summary>
        IDictionary<string, string> headCellUnion;

        SerialConfig _xmlConfig;

        /// <summary>
        /// excel 导入序号模板表头更改检查
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headRows"></param>
        public void ExcelTemplatesCheck(ISheet sheet, int headRows)
        {
            string cellValue;
            DataTable resultTable = new DataTable();


            // The header is the last of the headRows title rows: headRows 1 reads row index 0, and
            // 0 or less also reads row 0.
            IRow headRow = sheet.GetRow(headRows > 0 ? headRows - 1 : 0);
            // LastCellNum is one past the last cell index, so a header filling columns A to C
            // gives 3, which matches three configured columns.
            int cellCount = headRow.LastCellNum;
            if (cellCount != headCellUnion.Count) throw new Exception("模板不匹配，请不要修改模板样式");
            for (int j = headRow.FirstCellNum; j < cellCount; j++)
            {
                cellValue = string.Empty;
                ICell cell = headRow.GetCell(j);
                // Missing header cells are skipped, so a blank cell inside the header width still
                // passes this check.
                if (cell != null)
                {
                    cellValue = cell.StringCellValue;
                    if (cellValue != null)
                    {
                        // Captions must match exactly, including case and spaces.
                        if (!headCellUnion.Any(item => item.Value == cellValue))
                        {
                            throw new Exception("模板不匹配，请不要修改模板样式");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将excel中的数据导入到DataTable中
        /// </summary>
        /// <param name="fileInfo">上传的excel文件</param>
        /// <param name="headRows">标题行数</param>
        /// <param name="sheetName">excel工作薄sheet的名称</param>
        /// <returns>返回的DataTable</returns>
        public DataTable ExcelToDataTable(HttpPostedFile fileInfo, int headRows = 1, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable resultTable = new DataTable();
            int startRowIndex = 0;
            try
            {
                //判断excel的版本
                int edition = GetExcelEdition(fileInfo.FileName);
                //根据excel的版本，创建excel的工作簿,并读取流中的excel的表

                IWorkbook wb = this.CreateWorkBook(edition, fileInfo.InputStream);
                //根据表名从工作簿中的获取表，如果表名为空，则获取工作簿的第一个表
                if (sheetName != null)
                {
                    //使用表名读取表
                    sheet = wb.GetSheet(sheetName);
                    // A sheet name that is not found falls back to the first sheet instead of
                    // failing.
                    if (sheet == null)
                    {
                        //没有找到该表，取出第一个表
                        sheet = wb.GetSheetAt(0);
                    }
                }
                else
                {
                    //没有指定表名，则默认使用第一个表
                    sheet = wb.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    // Runs before GetDataTableHead so that an unknown caption raises the template
                    // message rather than the InvalidOperationException that First() would throw
                    // there.
                    ExcelTemplatesCheck(sheet, headRows);
                    //创建DataTable的所有列
                    resultTable = GetDataTableHead(sheet, headRows);
                    // Data starts right after the title rows: with headRows 1, the first data row
                    // is index 1.
                    startRowIndex = headRows > 0 ? headRows : 0;
                    resultTable = GetDataTableData(sheet, resultTable, startRowIndex);
                }
                return resultTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// 创建DataTable的列
        /// </summary>
        /// <param name="sheet">要导入的excel的sheet</param>
        /// <param name="headRows">标题行数</param>
        /// <returns>返回和excel匹配的DataTable</returns>
        private DataTable GetDataTableHead(ISheet sheet, int headRows)
        {
            string cellValue;
            DataTable resultTable = new DataTable();

            // Uses the same header row and the same count check as ExcelTemplatesCheck.
            IRow headRow = sheet.GetRow(headRows > 0 ? headRows - 1 : 0);
            int cellCount = headRow.LastCellNum;

            if (cellCount != headCellUnion.Count) throw new Exception("模板不匹配，请不要修改模板样式");
            for (int j = headRow.FirstCellNum; j < cellCount; j++)
            {
                cellValue = string.Empty;
                ICell cell = headRow.GetCell(j);
                if (cell != null)
                {
                    cellValue = cell.StringCellValue;
                    if (cellValue != null)
                    {
                        // Turns the caption back into its field key, e.g. the serial caption
                        // becomes "serial", so the table columns carry field names.
                        cellValue = headCellUnion.Where(item => item.Value == cellValue).First().Key;
                        string DataType = _xmlConfig.TableColumn.FirstOrDefault(item => item.DataField == cellValue).DataType;

                        // Columns are added in header-cell order. Table column j therefore lines
                        // up with sheet column j only while the header starts at column A and has
                        // no empty cells.
                        DataColumn column = new DataColumn(cellValue, System.Type.GetType(DataType));

                        resultTable.Columns.Add(column);
                    }
                }
            }


            return resultTable;
        }

        /// <summary>
        /// 填充DataTable的列
        /// </summary>
        /// <param name="sheet">要导入的excel的sheet</param>
        /// <param name="table">要填充列的table</param>
        /// <param name="startRowIndex">起始行的Index</param>
        /// <returns>已经填充数据的Table</returns>
        private DataTable GetDataTableData(ISheet sheet, DataTable table, int startRowIndex)
        {
            // The width comes from the header row, the row just above the first data row.
            int columnCount = sheet.GetRow(startRowIndex > 0 ? startRowIndex - 1 : 0).LastCellNum;

            // LastRowNum is the zero-based index of the last row, hence the inclusive bound.
            for (int i = startRowIndex; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                // Rows that were never created in the sheet are skipped and add no DataRow.
                if (row != null)
                {
                    DataRow dataRow = table.NewRow();

                    string cellContent;
                    // Reads cells from the row's first cell up to the header width; cells to the
                    // right of the header are ignored.
                    for (int j = row.FirstCellNum; j < columnCount; j++)
                    {
                        // A missing cell leaves that column at its default value in the new row.
                        if (row.GetCell(j) != null)
                        {
                            string cellDataType = _xmlConfig.TableColumn.FirstOrDefault(item => item.DataField == table.Columns[j].ColumnName).DataType;
                            cellContent = row.GetCell(j).ToString();
                            // Whitespace-only cells are stored as empty values rather than as
                            // blank text.
                            if (!String.IsNullOrWhiteSpace(cellContent))
                                dataRow[j] = cellContent.ToString();
                            else
                                dataRow[j] = null;
                        }

                    }
                    // Every existing row is added, even when all of its cells were blank.
                    table.Rows.Add(dataRow);
                }
            }

            return table;
        }


        /// <summary>
        /// Column names come from the first item's keys, so an empty list throws at list[0]. Each
        /// item is cast to Dictionary&lt;string, object&gt;, and its values are placed by position.
        /// Every item must therefore list its keys in the same order as the first, and an item with
        /// more keys than the first runs past the last column.
        /// </summary>
        public static DataTable HashObjectListToDataTable(List<HashObject> list)
        {
            DataTable dataTable = new DataTable();
            try
            {
                foreach (KeyValuePair<string, object> keyValuePair in (Dictionary<string, object>)list[0])//table的字段名，取集合中的第一个
                {
                    // A DataColumn built from a name alone has type string.
                    DataColumn dataColumn = new DataColumn(keyValuePair.Key);
                    dataTable.Columns.Add(dataColumn);
                }
                foreach (HashObject item in list)//依次循环集合中的元素
                {
                    int index = 0;
                    DataRow dataRow = dataTable.NewRow();
                    foreach (KeyValuePair<string, object> keyValuePair in (Dictionary<string, object>)item)
                    {
                        dataRow[index] = keyValuePair.Value;
                        index++;
                    }
                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        /// <summary>
        /// 判断Excel的版本
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>0:未知格式；2003：office 2003；2007：office 2007及以上</returns>
        protected int GetExcelEdition(string fileName)
        {
            int edition = 0;
            // For "book.v2.XLS" the split gives three parts; the last, "XLS", lowercases to "xls"
            // and yields 2003.
            string[] splitNames = fileName.Split('.');
            int len = splitNames.Length;
            // Only the text after the last dot counts, and the match ignores case. Unknown
            // extensions give 0 and CreateWorkBook returns null.
            string fileExtension = splitNames[len - 1].ToLowerInvariant();
            switch (fileExtension)
            {
                case "xls":
                    edition = 2003;
                    break;
                case "xlsx":
                    edition = 2007;
                    break;
            }
            return edition;
        }

        /// <summary>
        /// 根据Excel的版本，新建IWorkbook
        /// </summary>
        /// <param name="edition">0:未知格式；2003：office 2003；2007：office 2007及以上</param>
        /// <param name="excelFileStream">要导入的excel文件流</param>
        /// <returns>返回工作簿</returns>
        protected IWorkbook CreateWorkBook(int edition, Stream excelFileStream = null)
        {
            // 2003 opens the binary .xls format with HSSF and 2007 opens .xlsx with XSSF. A null
            // stream gives an empty workbook of that format.
            switch (edition)
            {
                case 2003:
                    if (excelFileStream != null)
                    {
                        return new HSSFWorkbook(excelFileStream);
                    }
                    else
                    {
                        return new HSSFWorkbook();//创建一个空的工作簿
                    }
                case 2007:
                    if (excelFileStream != null)
                    {
                        return new XSSFWorkbook(excelFileStream);
                    }
                    else
                    {
                        return new XSSFWorkbook(); //创建一个空的工作簿
                    }
                default:
                    break;
            }
            return null;
        }
    }
}
