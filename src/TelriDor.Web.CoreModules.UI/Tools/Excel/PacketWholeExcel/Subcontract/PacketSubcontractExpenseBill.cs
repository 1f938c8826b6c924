/*
 * Builds the importable Excel template for subcontract expense bills from a template workbook.
 * PacketExcel reads the first sheet, where row 0 holds group titles and row 1 holds column names.
 * It inserts user-defined columns, marks the required columns and rebuilds the row-0 merges, then
 * writes the result to a new file. The helpers' headrow parameter receives row 1 and their
 * firstrow parameter receives row 0, so inside them headrow is the column-name row. Columns are
 * located by their label text, so each step must run after the insertions it depends on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.Config;
using NPOI.SS.Util;
using NPOI.SS.UserModel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Subcontract
{
    /// <summary>
    /// Registered under the service name that PacketExcelManger builds for Excel type 1037.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_FEEBILL_VCHTYPE_PacketExcel")]
    public class PacketSubcontractExpenseBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        #region 强制分包表达式params
        /// <summary>
        /// 强制分包表达式导出
        /// </summary>
        /// <param name="sourceFilePath">excel文件保存路径</param>
        /// <param name="definelist">要生成的用户自定义字段列表</param>
        /// <param name="newFilePath">新文件名</param>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            var result = new ResultOutput();
            try
            {
                // A missing source file returns an ERROR result without throwing.
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;

                // The workbook is loaded from a read-only, shared stream; every edit happens in
                // memory and is saved only by the Write below.
                using (var dfs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, dfs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    IRow headrow = sheet.GetRow(0);
                    IRow firstrow = sheet.GetRow(1);

                    #region 创建单元格
                    // Columns are inserted first so that the label lookups in ProcessData and
                    // AddMergedRegion see the final positions and the extended LastCellNum.
                    ExcelCreateCell(sheet, workbook, firstrow, headrow, definelist);

                    #endregion

                    #region 数据处理
                    ProcessData(workbook, sheet, firstrow);
                    #endregion

                    #region 合并单元格
                    AddMergedRegion(sheet, firstrow, headrow);
                    #endregion

                }
                // File.Create truncates any existing file at newFilePath before the in-memory
                // workbook is written into it.
                using (System.IO.FileStream fs = System.IO.File.Create(newFilePath))
                {
                    //向打开的这个工作薄中写入数据
                    workbook.Write(fs);
                    //关闭文件流
                    fs.Close();
                }
                workbook = null;
                // On success only ResultData is set; Code and Msg keep whatever defaults
                // ResultOutput gives them.
                result.ResultData = newFilePath;
                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception, including those from NPOI or the file system, becomes an ERROR
                // result that carries its message.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }

        }
        #endregion

        #region 创建单元格
        
        /// <summary>
        /// One bold, centered cell style is shared by every inserted cell. Header-part fields
        /// (DetailPart 0) go right after the 摘要 column, then body fields (DetailPart 1) go after 备注
        /// with the 表体 prefix. The second lookup runs after the first insertion, so it sees the
        /// shifted positions. A missing label makes FindIndex return -1, so insertion starts at
        /// column 0.
        /// </summary>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            var cellStyle = workbook.CreateCellStyle();

            #region 单元格样式

            var font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            cellStyle.SetFont(font);
            cellStyle.Alignment = HorizontalAlignment.Center;//水平居中
            cellStyle.VerticalAlignment = VerticalAlignment.Center;//垂直居中

            #endregion

            // Positions in Cells are used as column numbers, which holds only while the row has no
            // missing cells.
            int maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            List<UdColumn> headList = definelist.Where(s => s.DetailPart == 0).ToList();
            AddUseDefine(cellStyle, headList, headrow, firstrow, maxIndex + 1);

            maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            headList = definelist.Where(s => s.DetailPart == 1).ToList();
            AddUseDefine(cellStyle, headList, headrow, firstrow, maxIndex + 1, "表体");
        }
        /// <summary>
        /// For each column, appends a new styled cell to both rows. It then either labels that cell
        /// in place (IsLastOne) or shifts the column-name labels one step right, from the end down
        /// to the insertion point, and writes the new label there. Only label text moves; the
        /// values, styles and row-0 cells of existing columns stay where they were. Each later
        /// column lands one step further right, so list order is kept.
        /// </summary>
        public static void AddUseDefine(ICellStyle cellStyle, List<UdColumn> ColumnList, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            //插入自定义行
            if (ColumnList.Count <= 0)
            {
                return;
            }
            // LastCellNum is one past the last cell, so new cells start right after the current
            // end of the row.
            int newcellindex = headrow.LastCellNum;
            //InsertIndex前插入，则新插入的字段对齐设置不会起作用！
            for (int i = 0; i < ColumnList.Count; i++)
            {
                ICell newheadCell = headrow.CreateCell(newcellindex + i);//头部新建
                newheadCell.CellStyle = cellStyle;
                newheadCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                ICell newBodyCell = firstrow.CreateCell(newcellindex + i);//表体新建
                newBodyCell.CellStyle = cellStyle;
                newBodyCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                newBodyCell.SetCellValue("");
                if (IsLastOne)
                {
                    newheadCell.SetCellValue(Name + ColumnList[i].DefaultName);
                }
                else
                {
                    // Example: with labels [A, 摘要, B] and InsertIndex 2, cell 3 is created and j
                    // runs from 3 down to 3, copying B into it. Cell 2 then gets the new label X,
                    // giving [A, 摘要, X, B].
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue); //保留头部后后移
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DefaultName);
                }
            }

        }


        #endregion

        #region 数据处理
        /// <summary>
        /// Looks up each required label in the column-name row and passes its position to RedData.
        /// The check is greater than zero, so a label in the first column is skipped, as is a
        /// missing one (-1).
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            //标红颜色
            var Redlists = new string[] { "费用类别", "费用项目信息", "原币金额" };
            int getIndexId = 0;
            foreach (var item in Redlists)
            {
                getIndexId = headrow.Cells.FindIndex(s => s.StringCellValue == item);
                if (getIndexId > 0)
                {
                    RedData(workbook, sheet, getIndexId);
                }
            }
        }
        #endregion

        #region 合并单元格
        /// <summary>
        /// Rebuilds the row-0 merges as three groups bounded by the 费用类别 and 付款账户信息 columns,
        /// writing the group titles into the first cell of the second and third groups. With 费用类别
        /// at 5, 付款账户信息 at 12 and LastCellNum 20, the merges span columns 0–4, 5–11 and 12–19.
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            // Removing from the highest index down keeps the remaining indices valid while removal
            // is in progress.
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i); //移除所有合并列
            }
            int fristCellIndex;
            int fristCellIndex2;
            fristCellIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "费用类别");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, fristCellIndex - 1)); //合并源头部

            fristCellIndex2 = headrow.Cells.FindIndex(s => s.StringCellValue == "付款账户信息");
            firstrow.GetCell(fristCellIndex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, fristCellIndex, fristCellIndex2 - 1)); //合并源头部

            firstrow.GetCell(fristCellIndex2).SetCellValue("表尾结算信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, fristCellIndex2, headrow.LastCellNum - 1)); //合并表头

        }
        #endregion

        #region 强制分包表达（暂不启用）
        /// <summary>
        /// 强制分包表达式导出（暂不启用）
        /// </summary>
        /// <param name="sourceFilePath">excel文件保存路径</param>
        /// <param name="IsMaterial">是否包含物料</param>
        /// <param name="IsProcedure">是否包含工序</param>
        /// <param name="definelist">要生成的用户自定义字段列表</param>
        /// <param name="newFilePath">新文件名</param>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            return new ResultOutput();

        }
        /// <summary>
        /// 创建单元格
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="workbook"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist, bool IsMaterial, bool IsProcedure)
        {
            var cellStyle = workbook.CreateCellStyle();

            #region 单元格样式

            var font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            cellStyle.SetFont(font);
            cellStyle.Alignment = HorizontalAlignment.Center;//水平居中
            cellStyle.VerticalAlignment = VerticalAlignment.Center;//垂直居中

            #endregion

            int maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品备注");
            List<UdColumn> headList = definelist.Where(s => s.DetailPart == 1).ToList();
            AddUseDefine(cellStyle, headList, headrow, firstrow, maxIndex + 1, "产成品");

            if (TelriDor.Web.Config.UserConfigSetting.AllowSubcontractQC)
            {
                var QCHeadlists = new string[] { "质检方式", "抽检比率（%）" };
                maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品数量");
                AddField(cellStyle, QCHeadlists, headrow, firstrow, maxIndex + 1);
            }
           
                //填充生产加工出库单质检方式下拉框（包含不启用）
                if (TelriDor.Web.Config.UserConfigSetting.AllowSubcontractQC)
                {
                    maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                    string[] RadioValueLists = new string[] { "不启用", "全检", "抽检", "免检" };
                    DropDownBoxData(sheet, maxIndex, RadioValueLists);
                }

            if (IsMaterial)
            {
                var MaterialHeadlists = new string[] { "物料信息", "出库仓库信息", "货位信息", "物料自由项", "物料生产日期", "物料效期至", "物料批号", "物料计量单位信息", "物料数量", "物料备注" };
                AddField(cellStyle, MaterialHeadlists, headrow, firstrow, maxIndex + 1, "", true);
                maxIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料备注");
                headList = definelist.Where(s => s.DetailPart == 2).ToList();
                AddUseDefine(cellStyle, headList, headrow, firstrow, maxIndex + 1, "物料", true);
            }

        }
        /// <summary>
        /// 合并列
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="firstrow"></param>
        /// <param name="headrow"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i); //移除原有合并列
            }

            if (IsMaterial)
            {
                var firstCellIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, firstCellIndex - 1)); //合并必填头部
                firstrow.GetCell(firstCellIndex).SetCellValue("物料");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, firstCellIndex, headrow.LastCellNum - 1)); //合并物料列
                return;
            }
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1)); //合并全部列
        }

        /// <summary>
        /// 新增字段
        /// </summary>
        /// <param name="cellStyle"></param>
        /// <param name="DataField"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="InsertIndex"></param>
        /// <param name="IsLastOne"></param>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            //插入自定义行
            if (DataField.Length == 0)
            {
                return;
            }
            int newcellindex = headrow.LastCellNum;
            //InsertIndex前插入，则新插入的字段对齐设置不会起作用！
            for (int i = 0; i < DataField.Length; i++)
            {
                ICell newheadCell = headrow.CreateCell(newcellindex + i);//头部新建
                newheadCell.CellStyle = cellStyle;
                newheadCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                ICell newBodyCell = firstrow.CreateCell(newcellindex + i);//表体新建
                newBodyCell.CellStyle = cellStyle;
                newBodyCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                newBodyCell.SetCellValue("");
                if (IsLastOne)
                {
                    newheadCell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue); //保留头部后后移
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }
        #endregion
    }
}
