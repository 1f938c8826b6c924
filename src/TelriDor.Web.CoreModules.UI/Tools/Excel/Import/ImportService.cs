using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using NPOI.SS.UserModel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// Reads an uploaded sheet of one import template (the template's columns in its XMLConfig) into a
    /// DataTable whose columns are the template's DataFields, as the import pages of 037 use it.
    /// </summary>
    public class ImportService : SelfImportService
    {
        /// <summary>
        /// A template whose column list the program doesn't hold (ImportConfig found no XML for it) is refused.
        /// </summary>
        public ImportService(XMLConfig config)
            : base(config.TableColumn != null ? config : throw new Exception("导入配置文件未找到！"), (int)config.ExcelType, false, false)
        {
        }

        /// <summary>
        /// 将excel中的数据导入到DataTable中
        /// </summary>
        /// <param name="fileInfo">上传的excel文件</param>
        /// <param name="headRows">标题行数: the captions are on the last of them, the data below</param>
        /// <param name="sheetName">excel工作薄sheet的名称 (the first sheet where none is found)</param>
        /// <param name="IsCheck">true keeps every cell as its text, for the import's own checks; false parses the number columns</param>
        /// <param name="headcolumn">the captions that must stand in the header; null: the header must hold the template's captions and no other</param>
        /// <param name="excelType">the template's ExcelType, the one the XMLConfig was read for</param>
        public DataTable ExcelToDataTable(HttpPostedFile fileInfo, int headRows = 1, string sheetName = null, bool IsCheck = false, List<string> headcolumn = null, int excelType = 0)
        {
            IWorkbook workbook = CreateWorkBook(GetExcelEdition(fileInfo.FileName), fileInfo.InputStream);
            ISheet sheet = (sheetName == null ? null : workbook.GetSheet(sheetName)) ?? workbook.GetSheetAt(0);
            if (headcolumn == null)
            {
                ExcelTemplatesCheck(sheet, headRows);
            }
            else
            {
                ExcelTempCheck(sheet, headRows, headcolumn);
            }
            DataTable table = GetDataTableHead(sheet, headRows);
            return GetDataTableData(sheet, table, headRows > 0 ? headRows : 0, IsCheck);
        }
    }
}
