/*
 * Builds a payment-bill Excel template from a template workbook plus user-defined columns, and
 * adds the same columns to a Column list. PacketExcel opens the template and reads the two header
 * rows of the first sheet. It then adds the head and body user-defined columns through
 * ExcelCreateCell, applies RedData to two fixed columns, rebuilds the merged title cells, and
 * writes the result to a new path. The later steps find columns by header text, so they work on
 * the layout left by the earlier ones.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Runtime;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Arap
{
    /// <summary>
    /// 付款单可包装excel生成类
    /// </summary>
    [IocServiceNamed("PAYMENT_VCHTYPE_PacketExcel")]
    public class PacketPaymentBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 生成可包装excel
        /// </summary>
        /// <param name="sourceFilePath">模板excel路径</param>
        /// <param name="definelist">自定义列</param>
        /// <param name="newFilePath">新文件路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Failures are reported through output rather than thrown: Code is set to "ERROR" with
            // a message, and success only fills ResultData with newFilePath.
            ResultOutput output = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    
                    output.Code = "ERROR";
                    output.Msg = "文件不存在";
                    return output;
                }
                int excelType = GetExcelType(sourceFilePath);
                IWorkbook wookBook = null;
                using (FileStream exlStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    wookBook = CreateWorkBook(excelType, exlStream);
                    ISheet sheet = null;
                    sheet = wookBook.GetSheetAt(0);
                    if (sheet == null)
                    {
                       
                        output.Code = "ERROR";
                        output.Msg = "Excel中的工作薄不存在";
                        return output;
                    }
                    // Row 0 holds the group titles and row 1 the column headers; ProcessData and
                    // AddMergedRegion run after ExcelCreateCell so their header lookups see the
                    // row with the added columns.
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    ExcelCreateCell(sheet, wookBook, firstrow, secondrow, definelist);
                    ProcessData(wookBook, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);
                }
                // The template stream was opened read-only and is closed by now, so only
                // newFilePath receives the edited workbook.
                using (FileStream GoodsFile = File.Create(newFilePath))
                {
                    wookBook.Write(GoodsFile, false);
                    GoodsFile.Close();
                }
                wookBook = null;
               
                output.ResultData = newFilePath;
               
                return output;
            }
            catch (Exception ex)
            {
               
                // Any exception from opening, editing or writing lands here, and its message is
                // returned in Msg.
                output.Code = "ERROR";
                output.Msg = ex.Message;
                return output;
            }
        }

        /// <summary>
        /// 付款单表头表体
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="firstrow"></param>
        /// <param name="secondrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            // Head-part columns (DetailPart 0) are placed right after the 摘要 header; if 摘要 is
            // absent, FindIndex returns -1 and the position passed is 0.
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            var list = definelist.Where(s=>s.DetailPart==0).ToList();
            AddBillUseDefine(workbook, list, firstrow, secondrow, index + 1);

            // This lookup runs after the head-part AddBillUseDefine call, so it sees 备注 where that
            // call left it; body columns (DetailPart 1) follow it and are passed "表体".
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            list = definelist.Where(s => s.DetailPart == 1).ToList();
            AddBillUseDefine(workbook, list, firstrow, secondrow, index + 1, "表体");

        }

        /// <summary>
        /// 付款单特殊处理
        /// </summary>
        /// <param name="sheet"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            // Each header is looked up in the current second row and its column index is handed to
            // RedData.
            string[] reduColumns = { "账户信息", "原币金额" };
            int index = 0;
            foreach (string item in reduColumns)
            {
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, index);
            }
        }


        /// <summary>
        /// 合并表头
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="firstrow"></param>
        /// <param name="secondrow"></param>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Existing merges are removed from the last index down, so each removal leaves the
            // lower indices valid.
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "账户信息");
            int index1 = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            // Row 0 is re-merged in two spans: from column 0 to just before 账户信息, and from 账户信息 to
            // just before 抹零金额, titled 表体信息. With 账户信息 at 6 and 抹零金额 at 10, the spans are A1:F1
            // and G1:J1.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, index - 1));
            firstrow.GetCell(index).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, index, index1 - 1));

        }


        /// <summary>
        /// 付款单表头表体自定义列插入
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="exceType"></param>
        /// <param name="defineList"></param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // FiledType values 6 to 12 get the BillDIYFullName_ prefix and all others get
            // BillDIY_; MaxLength uses DataLen only when FiledType is 2, otherwise 1000.
            List<int> DIYFullList = new List<int> { 6, 7, 8, 9, 10, 11, 12 };
            List<UdColumn> list = defineList.Where(s => s.DetailPart == 0).ToList();
            int index = 0;
            // If no Comment column exists, Find returns null and IndexOf gives -1, so inserting
            // starts at 0; index grows after each insert so the columns keep defineList order,
            // e.g. UD3 becomes BillDIY_Ud3.
            index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (var item in list)
            {
                string dataFiled = "BillDIY_";
                if (DIYFullList.Contains(item.FiledType))
                {
                    dataFiled = "BillDIYFullName_";
                }
                Column temp = new Column()
                {
                    DataField = dataFiled + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };

                tableColumn.Insert(index, temp);
                index++;
            }

            list = defineList.Where(s => s.DetailPart == 1).ToList();
            // Remarks is looked up after the head columns are inserted; body column UD3 becomes
            // BillDIY_UdS3 and its caption gets the 表体 prefix.
            index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var item in list)
            {
                string dataFiled = "BillDIY_";
                if (DIYFullList.Contains(item.FiledType))
                {
                    dataFiled = "BillDIYFullName_";
                }
                Column temp = new Column()
                {
                    DataField = dataFiled + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };

                tableColumn.Insert(index, temp);
                index++;
            }
        }
        /// <summary>
        /// 导出明细
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            throw new NotSupportedException();
        }
    }
}
