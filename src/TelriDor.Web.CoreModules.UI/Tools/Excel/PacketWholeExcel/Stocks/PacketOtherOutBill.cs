/*
 * Packs the Excel export of the other-outbound bill. It opens the first sheet of a source
 * workbook, inserts the bill's user-defined columns next to fixed caption columns, and saves the
 * result to a new path. PacketExcel works on a two-row header, where row 0 groups the master and
 * detail captions and row 1 holds the field captions. It inserts the columns first, then passes
 * the goods and quantity columns to ExcelHelper.RedData, then rebuilds the row-0 merges, and each
 * later step finds columns by caption in the updated row. PacketDetailExcel handles a one-row
 * header, PackTableColumn makes the matching insertions in a column definition list, and failures
 * come back in ResultOutput rather than as exceptions.
 */
using Galbenia.Dependency;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Models.Bill;
using Microsoft.AspNetCore.Http;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks
{
    //出库单打包 单号配置项为 OTHEROUTBILL_VCHTYPE_PacketExcel
    [IocServiceNamedAttribute("OTHEROUTBILL_VCHTYPE_PacketExcel")]
    public class PacketOtherOutBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        //获取表格中的数据
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist,
            string newFilePath)
        {
            // Code and Msg are set here only on failure. On success ResultData carries
            // newFilePath, and Code keeps whatever default ResultOutput gives it.
            ResultOutput result = new ResultOutput();

            try
            {
                // A missing source returns an error before any stream is opened, so the
                // OpenOrCreate mode below opens the existing file instead of creating an empty
                // one.
                if (System.IO.File.Exists(sourceFilePath) == false)
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                //定义工作薄
                IWorkbook workbook = null;

                //先获取文件的格式
                int ExcelType = GetExcelType(sourceFilePath);
                // FileShare.ReadWrite lets the source be read while another process still holds it
                // open for writing.
                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(ExcelType, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 holds the group captions and row 1 the field captions, and every
                    // caption lookup below searches row 1.
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    // Column insertion has to run first, because ProcessData and AddMergedRegion
                    // find columns by caption and so use the positions that ExcelCreateCell leaves
                    // in row 1.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);
                    // 数据处理
                    ProcessData(workbook, sheet, secondrow);
                    //合并主表和表体
                    AddMergedRegion(sheet, firstrow, secondrow);
                }
                // Create truncates, so an existing file at newFilePath is fully replaced by the
                // new workbook.
                using (FileStream stream = File.Create(newFilePath))
                {
                    workbook.Write(stream, false);
                    stream.Close();

                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including one from opening or writing a file, becomes an ERROR
                // result carrying the exception message, so callers must check Code.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }

        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            // Master-part columns (DetailPart 0) go right after the 摘要 caption. If that caption is
            // absent, FindIndex gives -1 and the position passed is 0.
            int headIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            List<UdColumn> definelist1 = definelist.Where(s => s.DetailPart == 0).ToList();
            ExcelHelper.AddBillUseDefine(workbook, definelist1, firstrow, secondrow, headIndex + 1, "", false);
            // 备注 is looked up again after the master call instead of reusing the earlier index.
            // Detail-part columns (DetailPart 1) go right after it, with the 表体 prefix.
            headIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            definelist1 = definelist.Where(s => s.DetailPart == 1).ToList();
            ExcelHelper.AddBillUseDefine(workbook, definelist1, firstrow, secondrow, headIndex + 1, "表体", false);
        }

        //对数组进行数据类型的处理
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            string[] masters = new[] { "商品信息", "数量" };
            int headIndex = 0;
            foreach (string master in masters)
            {
                // Each caption's index is passed on to RedData, first for the goods column and
                // then for the quantity column.
                headIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == master);
                ExcelHelper.RedData(workbook, sheet, headIndex);
            }
        }

        // 合并
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Existing merges are removed from the last index down, so each removal leaves the
            // indices still to be removed unchanged. The header is then merged again to fit the
            // widened layout.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            // The 表体出库仓库信息 column marks where the detail captions begin. For example, with it at
            // index 5 and LastCellNum 12, row 0 is merged over columns 0–4 for the master group
            // and 5–11 for the detail group, since LastCellNum is one past the last cell.
            int headIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");
            //主表 横向合并
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, headIndex - 1));
            //表体 横向合并
            firstrow.GetCell(headIndex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, headIndex, secondrow.LastCellNum - 1));

        }

        /// <summary>
        /// 导出携带表体的
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        /// <param name="definelist"></param>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist,
            string newFilePath)
        {
            ResultOutput result = new ResultOutput();

            try
            {
                if (System.IO.File.Exists(sourceFilePath) == false)
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                //定义工作薄
                IWorkbook workbook = null;

                //先获取文件的格式
                int ExcelType = GetExcelType(sourceFilePath);
                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(ExcelType, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // This export has a single caption row, so row 0 is passed as the parameter
                    // that ExcelCreateDetailCell names secondrow.
                    IRow firstrow = sheet.GetRow(0);
                    ExcelCreateDetailCell(sheet, workbook, firstrow, definelist);
                }
                using (FileStream stream = File.Create(newFilePath))
                {
                    workbook.Write(stream, false);
                    stream.Close();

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

        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            int headIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            List<UdColumn> definelist1 = definelist.Where(s => s.DetailPart == 1).ToList();
            // Only detail-part columns are added here, unlike the two-row path: there is no group
            // row (null), no caption prefix, and the last flag is set.
            ExcelHelper.AddBillUseDefine(workbook, definelist1, null, secondrow, headIndex + 1, "", true);
        }

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {

            // Field types 6 to 12 get the BillDIYFullName_ prefix, and all other types get
            // BillDIY_.
            List<int> isFullNameFiled = new List<int> { 6, 7, 8, 9, 10, 11, 12 };

            List<UdColumn> muster = defineList.Where(s => s.DetailPart == 0).ToList();
            // Master columns are inserted after the Comment column, and bodyStart grows after each
            // insert so the columns keep defineList order. If Comment is absent, Find returns
            // null; for a list with no null entries IndexOf then gives -1, and insertion starts at
            // 0.
            int bodyStart = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment"))+1;
            foreach (UdColumn var in muster)
            {
                string userDefineColumnName = "BillDIY_";
                if (isFullNameFiled.Contains(var.FiledType))
                    userDefineColumnName = "BillDIYFullName_";
                // For UserDefineColumnName UD3 with FiledType 1, the field becomes BillDIY_Ud3,
                // and every UD in the name is replaced. MaxLength takes DataLen only for FiledType
                // 2 and is 1000 otherwise.
                Column column = new Column()
                {
                    DataField = userDefineColumnName + var.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = var.DisplayName,
                    IsUserDefine = true,
                    MaxLength = var.FiledType == 2 ? var.DataLen : 1000,
                    DetailPart = var.DetailPart,
                    DataType = GetDataTypeByDataTypeID(var.DataTypeID)
                };
                tableColumn.Insert(bodyStart, column);
                bodyStart++;
            }

            List<UdColumn> body = defineList.Where(s => s.DetailPart == 1).ToList();
            // Remarks is located after the master inserts, so the detail columns land right after
            // it even when the master columns were inserted before it.
            bodyStart = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks"))+1;
            foreach (UdColumn var in body)
            {
                string userDefineColumnName = "BillDIY_";
                if (isFullNameFiled.Contains(var.FiledType))
                    userDefineColumnName = "BillDIYFullName_";
                // Detail fields map UD to UdS and prefix the caption with 表体. For example, UD3
                // with FiledType 7 becomes BillDIYFullName_UdS3.
                Column column = new Column()
                {
                    DataField = userDefineColumnName + var.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + var.DisplayName,
                    IsUserDefine = true,
                    MaxLength = var.FiledType == 2 ? var.DataLen : 1000,
                    DetailPart = var.DetailPart,
                    DataType = GetDataTypeByDataTypeID(var.DataTypeID)
                };
                tableColumn.Insert(bodyStart, column);
                bodyStart++;
            }
        }

        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
        {
            // This packer has no base-data variant, and every call throws NotSupportedException.
            throw new NotSupportedException();
        }
    }

}
