/*
 * Builds the Excel template for importing quality-check items. It opens a source workbook, adds
 * quality-scope and user-defined columns to the label row, and redraws the merged group captions
 * above them before saving to a new file. PacketDetailExcel drives the flow: it reads sheet 0 and
 * hands rows 0 and 1 to ExcelCreateDetailCell, which adds columns through AddField and
 * AddUseDefine. It then calls AddMergedDetailRegion, which relies on those new cells existing in
 * both rows. Column positions are found by searching cell text, so the sheet's "备注" label anchors
 * every insert and merge.
 */
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.FrameWorks;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Qcitem
{
    [IocServiceNamed("QcItem_PacketExcel")]
    public class PacketQcItem : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 质检项目设置专用,生成明细框excel模板头
        /// </summary>
        /// <param name="sourceFilePath">原始Excel模板</param>
        /// <param name="IsMaterial">物料数据</param>
        /// <param name="IsProcedure">工序数据</param>
        /// <param name="definelist">自定义属性</param>
        /// <param name="newFilePath">生成新的Excel模板</param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // On success, Code is left untouched and ResultData holds the new path; every failure
            // sets Code to "ERROR" plus Msg, including any exception caught below.
            var result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // The value from GetExcelType is passed, together with the open stream, to
                // CreateWorkBook; both come from ExcelHelper.
                int excelType = GetExcelType(sourceFilePath);

                IWorkbook wookBook = null;
                // The source is opened for reading with FileShare.ReadWrite, and the stream closes
                // at the end of this block, including on the early return.
                using (FileStream fs = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    wookBook = CreateWorkBook(excelType, fs);

                    ISheet sheet = null;
                    sheet = wookBook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 holds the group captions and row 1 the column labels. The calls below
                    // pass firstrow (row 1) as the methods' headrow parameter and headrow (row 0)
                    // as their firstrow, so inside those methods "headrow" means the label row.
                    IRow headrow = sheet.GetRow(0);
                    IRow firstrow = sheet.GetRow(1);

                    ExcelCreateDetailCell(sheet, wookBook, firstrow, headrow, definelist);

                    // Merging must follow cell creation, because it writes captions into row-0
                    // cells that AddField and AddUseDefine created.
                    AddMergedDetailRegion(sheet, firstrow, headrow, definelist);

                }
                // File.Create overwrites any existing file at newFilePath; the workbook is written
                // from memory after the source stream has closed.
                using (FileStream ms = File.Create(newFilePath))
                {
                    wookBook.Write(ms);
                    ms.Close();
                }
                wookBook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// 生成质检项目明细框Excel头
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="workbook"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            // One bold style, centred both ways, is shared by every cell this call creates.
            ICellStyle cellStyle = workbook.CreateCellStyle();

            //工作簿水平居中
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            cellStyle.SetFont(font);
            cellStyle.Alignment = HorizontalAlignment.Center;
            //公用垂直居中样式，为model样式
            cellStyle.VerticalAlignment = VerticalAlignment.Center;


            //要添加至列头的字段，确定是哪一个板块在哪一列插入后面的字段
            string[] ToAddField = new string[] { };

            // "备注" in the label row is the anchor; if it is absent, FindIndex returns -1 and
            // inserts start at column 0. Reading StringCellValue assumes the label cells hold
            // text.
            int findindex = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");





            //物料数据
            if (Config.SysDataSetting.ProdcutClassify == "1"
                || Config.SysDataSetting.ProdcutClassify == "999")
            {
                //质检范围
                if (Config.UserConfigSetting.AllowBuyQC || Config.UserConfigSetting.AllowSelfMadeQC || Config.UserConfigSetting.AllowSubcontractQC)
                {
                    // Quality-scope columns are added only when ProdcutClassify is "1" or "999"
                    // and at least one of buy, self-made or subcontract QC is on. IsLastOne true
                    // appends them after the last existing column instead of inserting them after
                    // "备注".
                    ToAddField = new string[] { "采购", "生产", "委外加工" };
                    AddField(cellStyle, ToAddField, headrow, firstrow, findindex + 1, "", true);
                    string[] namedata = new string[] { "是" };
                    // Each scope column is found by its label and passed to DropDownBoxData with
                    // the single choice 是. Afterwards findindex points at "委外加工", so the user
                    // fields are inserted after it; without this branch they go after "备注".
                    findindex = headrow.Cells.FindIndex(s => s.StringCellValue == "采购");
                    DropDownBoxData(sheet, findindex, namedata);
                    findindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产");
                    DropDownBoxData(sheet, findindex, namedata);
                    findindex = headrow.Cells.FindIndex(s => s.StringCellValue == "委外加工");
                    DropDownBoxData(sheet, findindex, namedata);
                }
            }
           
            //添加自定义质检样式
            AddUseDefine(cellStyle, definelist, headrow, firstrow, findindex + 1);
        }

        /// <summary>
        /// 按照质检业务模板需要进行单元格合并
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            //先删除原来所有合并的单元格
            int excelColunm = 0;
            // Regions are removed from the last index down, because removing one renumbers those
            // after it, and counting up would skip regions.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }
            // Because PacketDetailExcel passes the label row as headrow, these merges and captions
            // land on row 0 above the labels. Columns 0 through "备注" become one caption block.
            excelColunm = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, excelColunm));
            if ((Config.SysDataSetting.ProdcutClassify == "1"
                || Config.SysDataSetting.ProdcutClassify == "999")
                && (Config.UserConfigSetting.AllowBuyQC || Config.UserConfigSetting.AllowSelfMadeQC || Config.UserConfigSetting.AllowSubcontractQC))
            {
                // The cell after "备注" exists in row 0 because AddField created a cell in both rows
                // for each new column. The block spans to "委外加工", which becomes the left edge for
                // the next group.
                firstrow.GetCell(excelColunm + 1).SetCellValue("质检范围");
                var tempcolumn = headrow.Cells.FindIndex(s => s.StringCellValue == "委外加工");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, excelColunm + 1, tempcolumn));
                excelColunm = tempcolumn;
            }


            // With one user field, the caption sits in a single cell and no region is added. With
            // more, the block runs to LastCellNum - 1, the last column index, since LastCellNum is
            // one past it.
            if (definelist.Count > 0)
            {
                firstrow.GetCell(excelColunm + 1).SetCellValue("自定义属性");
                if (definelist.Count > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, excelColunm + 1, headrow.LastCellNum - 1));
                }
            }

        }
        /// <summary>
        /// 添加列头到表头最后(样式在需要添加到的列上)至最后一列 从InsertIndex列位置进行插入 后面列向后移动到最后
        /// </summary>
        /// <param name="cellStyle">表格样式</param>
        /// <param name="DataField">添加的列头内容</param>
        /// <param name="headrow">表垮行</param>
        /// <param name="InsertIndex">从索引位置开始添加</param>
        /// <param name="Name">添加的列名前缀</param>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // An empty array changes nothing.
            if (DataField.Length == 0)
            {
                return;
            }
            // LastCellNum is read once, so the new cells go at thisLastCell, thisLastCell+1 and
            // onward, one per field in both rows; the second row's new cells get empty text.
            var thisLastCell = headrow.LastCellNum;//最后一行的列号
            for (var i = 0; i < DataField.Length; i++)
            {
                //样式添加
                var tempCell = headrow.CreateCell(thisLastCell + i);
                tempCell.CellStyle = cellStyle;
                tempCell.SetCellType(NPOI.SS.UserModel.CellType.String);

                var tempFirstCell = firstrow.CreateCell(thisLastCell + i);
                tempFirstCell.CellStyle = cellStyle;
                tempFirstCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                tempFirstCell.SetCellValue("");

                // With IsLastOne, each name goes into its new end cell. Otherwise, label texts
                // from InsertIndex+i onward move one cell right and the name goes at
                // InsertIndex+i. For example, 5 labels with InsertIndex 3 and fields A and B give
                // old0, old1, old2, A, B, old3, old4. Only text moves; styles and the other row
                // stay put, and Cells positions are assumed to equal column numbers.
                if (IsLastOne)
                {
                    tempCell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }

        /// <summary>
        /// 添加自定义
        /// </summary>
        /// <param name="cellStyle">单元格样式</param>
        /// <param name="ColumnList">自定义集合</param>
        /// <param name="headrow">表头行</param>
        /// <param name="firstrow">第二行</param>
        /// <param name="InsertIndex">插入位置</param>
        /// <param name="Name">视图要插入的前缀</param>
        /// <param name="IsLastOne">是否是最后一个自定义插入</param>
        public static void AddUseDefine(ICellStyle cellStyle, List<UdColumn> ColumnList, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {

            // Uses the same shifting scheme as AddField, with captions taken from the UdColumn
            // entries; an empty list returns before any cell is created.
            if (ColumnList.Count <= 0)
            {
                return;
            }
            var thisLastCell = headrow.LastCellNum;//最后一行的列号
            for (var i = 0; i < ColumnList.Count; i++)
            {
                //样式添加
                var tempCell = headrow.CreateCell(thisLastCell + i);
                tempCell.CellStyle = cellStyle;
                tempCell.SetCellType(NPOI.SS.UserModel.CellType.String);

                var tempFirstCell = firstrow.CreateCell(thisLastCell + i);
                tempFirstCell.CellStyle = cellStyle;
                tempFirstCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                tempFirstCell.SetCellValue("");



                // The append path writes DefaultName while the insert path writes DisplayName, so
                // the label shows whichever of those properties the caller filled.
                if (IsLastOne)
                {
                    tempCell.SetCellValue(Name + ColumnList[i].DefaultName);
                }
                else
                {
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DisplayName);

                }
            }
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            throw new NotSupportedException();
        }
    }
}
