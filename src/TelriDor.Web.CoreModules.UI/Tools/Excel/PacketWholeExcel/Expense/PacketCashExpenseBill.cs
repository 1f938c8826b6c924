/*
 * Builds the whole-bill Excel template for expense bills. PacketExcel loads the source workbook
 * and, on its first sheet, reads row 0 as the group-title row and row 1 as the column-header row.
 * It then runs three steps in a fixed order: ExcelCreateCell inserts the user-defined columns,
 * ProcessData marks the required columns red, and AddMergedRegion rebuilds the title bands. The
 * last two find columns by header text, so they must run after the insertion has shifted
 * positions. PackTableColumn applies the same insertions to the Column list that describes the
 * table.
 */
using TelriDor;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using TelriDor.Web.BillPublicService.UserDefine;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Expense
{
    /// <summary>
    /// 费用单Excel打包方案
    /// </summary>
    [IocServiceNamedAttribute("EXPENSE_CASH_VCHTYPE_PacketExcel")]
    public class PacketCashExpenseBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 单据excel生成
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Errors never escape this method: a missing file, a missing sheet or any exception
            // yields Code "ERROR" with a message, and on success ResultData holds newFilePath.
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                int type = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fs = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(type, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    // The order matters because ProcessData and AddMergedRegion locate columns by
                    // header text, so they must see the header row after the columns were
                    // inserted.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);
                    ProcessData(workbook, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);
                }
                using (FileStream writefs = File.Create(newFilePath))//获取文件路径
                {
                    workbook.Write(writefs, false); //向打开的这个Excel文件中写入表单并保存。//NOPI操作完Excel对象如果没有写入流的话会自动清除掉预操作，也就是写了个寂寞。
                    writefs.Close();
                }
                workbook = null;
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
        /// Header fields (DetailPart 0) go right after 摘要. Body fields (DetailPart 1) go after 备注,
        /// with 表体 passed as the label text, which matches the caption prefix that PackTableColumn
        /// gives the same fields.
        /// </summary>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要") + 1;
            var DetailUserDefine = definelist.Where(s => s.DetailPart == 0).ToList();
                ExcelHelper. AddBillUseDefine(workbook, DetailUserDefine, firstrow, secondrow, index, "", false);
            // 备注 is looked up again because the first insertion may have moved it to the right.
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注") + 1;
            DetailUserDefine = definelist.Where(s => s.DetailPart == 1).ToList();
                ExcelHelper. AddBillUseDefine(workbook, DetailUserDefine, firstrow, secondrow, index, "表体", false);
        }

        /// <summary>
        /// 给必填及自定义列标红
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            // These are the header texts of the required columns; each one is found in row 1 and
            // its column index is handed to RedData.
            string[] ReallyCells = new string[] { "费用项目信息", "原币金额", "付款账户信息" };
            int index = 0;
            foreach (string str in ReallyCells)
            {
                // FindIndex returns -1 when a header text is not present in row 1.
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == str);
                RedData(workbook, sheet, index);
            }
        }

        /// <summary>
        /// 设置合并单元格
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Clears the merges copied from the template before the new bands are laid over the
            // widened header. It removes from the last index down because each removal shifts the
            // later regions forward.
            for (int j = sheet.NumMergedRegions - 1; j >= 0; j--)
            {
                sheet.RemoveMergedRegion(j);
            }
            // Example: 表体经手人信息 at column 12, 付款账户信息 at column 18 and LastCellNum 25 give row-0
            // merges over columns 0–11, 12–17 and 18–24, because LastCellNum is one past the last
            // cell.
            int tableHandOperatorStart = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体经手人信息");
            int tablestart = secondrow.Cells.FindIndex(s => s.StringCellValue == "付款账户信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, tableHandOperatorStart - 1));
            // Each band's label is written into its first cell, which is the cell a merged range
            // shows.
            firstrow.GetCell(tableHandOperatorStart).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tableHandOperatorStart, tablestart - 1));
            firstrow.GetCell(tablestart).SetCellValue("表尾结算信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tablestart, secondrow.LastCellNum - 1));
        }


        /// <summary>
        /// Inserts DetailPart 0 entries after the Comment column and DetailPart 1 entries after
        /// Remarks. Each block keeps defineList's order because index advances after every insert.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            //  新增栏位 自定义
            List<int> PackBasystr = new List<int> { 6, 7, 8, 9, 10, 11, 12 };
            var DetailUserDefine = defineList.Where(s => s.DetailPart == 0).ToList();
            // If no column has DataField Comment, Find yields null; unless the list holds a null
            // entry, IndexOf then gives -1 and index becomes 0, so the columns go first.
            int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (var item in DetailUserDefine)
            {
                string colname = "BillDIY_";

                if (PackBasystr.Contains(item.FiledType))      //  如果FiledType为Bascode  则 正常展示
                {
                    colname = "BillDIYFullName_";
                }
                // Example: UserDefineColumnName UD3 with FiledType 7 gives BillDIYFullName_Ud3.
                // With FiledType 2 it gives BillDIY_Ud3, and MaxLength is taken from DataLen;
                // every other type gets MaxLength 1000.
                Column column = new Column
                {
                    DataField = colname + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(index, column);
                index = index + 1;
            }

            DetailUserDefine = defineList.Where(s => s.DetailPart == 1).ToList();
            // Remarks is looked up after the first block was inserted, so its position already
            // includes those columns.
            index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var item in DetailUserDefine)
            {
                string colname = "BillDIY_";

                if (PackBasystr.Contains(item.FiledType))      //  如果FiledType为Bascode  则 正常展示
                {
                    colname = "BillDIYFullName_";
                }
                // Body fields use UdS instead of Ud, so UD3 becomes BillDIY_UdS3 and stays
                // distinct from a header field built from the same name; the caption also gets the
                // 表体 prefix.
                Column column = new Column
                {
                    DataField = colname + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(index, column);
                index = index + 1;
            }
        }


        /// <summary>
        /// 导出明细
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Detail export is not supported for expense bills and always throws; only PacketExcel
            // produces a file.
            throw new NotSupportedException();
        }
    }
}
