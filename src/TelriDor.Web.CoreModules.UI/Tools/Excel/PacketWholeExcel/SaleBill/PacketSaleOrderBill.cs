/*
 * Builds Excel templates for sale orders in two forms. PacketExcel prepares the whole-bill
 * template: rows 0 and 1 of the first sheet serve as the group-title and column-header rows,
 * user-defined columns are inserted, required columns are marked red, and the title row is
 * regrouped into four merged bands. PacketDetailExcel prepares the detail template, where the
 * headers sit in row 0 and only body fields are added after 备注. PackTableColumn applies the
 * matching insertions to the table's Column list, using Comment and Remarks as anchors.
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
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SaleBill
{
    /// <summary>
    /// 销售订单Excel打包方案
    /// </summary>
    [IocServiceNamedAttribute("SALEORDER_VCHTYPE_PacketExcel")]
    public class PacketSaleOrderBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 单据excel生成
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Any failure, including a missing file or sheet, comes back as Code "ERROR" instead
            // of an exception; ResultData carries newFilePath only on success.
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
                    // ProcessData and AddMergedRegion locate columns by header text, so they must
                    // run after this call has inserted the user-defined columns.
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

        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            // Example: 摘要 at column 4 puts the first header field at column 5; if 摘要 is absent,
            // FindIndex gives -1 and index becomes 0.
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
            // These are the required sale-order columns; each header is found in row 1 and its
            // column index is passed to RedData.
            string[] ReallyCells = new string[] { "商品信息", "数量", "单价" };
            int index = 0;
            foreach (string str in ReallyCells)
            {
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == str);
                RedData(workbook, sheet, index);
            }
        }

        /// <summary>
        /// 设置合并单元格
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Clears the template's merges from the last index down, since each removal shifts the
            // later regions forward; the new bands are then laid over the widened header.
            for (int j = sheet.NumMergedRegions - 1; j >= 0; j--)
            {
                sheet.RemoveMergedRegion(j);
            }
            // Row 0 gets four bands: before 表体出库仓库信息, from it to before 抹零金额, from there to before
            // 费用支付方式, and from that column to the end. Example: positions 10, 20 and 24 with
            // LastCellNum 30 give ranges 0–9, 10–19, 20–23 and 24–29.
            int tableStart = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");
            int tableEnd = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");

            int tableTailStart = secondrow.Cells.FindIndex(s => s.StringCellValue == "费用支付方式");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, tableStart - 1));
            // Band labels go into the first cell of each range, which is the cell a merged range
            // displays.
            firstrow.GetCell(tableStart).SetCellValue("表体信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tableStart, tableEnd - 1));
            firstrow.GetCell(tableEnd).SetCellValue("表尾订金信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tableEnd, tableTailStart - 1));
            firstrow.GetCell(tableTailStart).SetCellValue("表尾费用信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tableTailStart, secondrow.LastCellNum - 1));
        }

        /// <summary>
        /// Unlike PacketExcel, detail export reads the headers from row 0, adds no red marks or
        /// merged bands, and inserts only DetailPart 1 fields.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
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
                    // Here secondrow holds row 0, which is the header row of detail templates.
                    IRow secondrow = sheet.GetRow(0);

                    ExcelCreateDetailCell(sheet, workbook, secondrow, definelist);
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
        /// No title row is passed (null) to AddBillUseDefine, because in this template the headers
        /// are row 0 and there is no title row above them.
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            #region 列
            string[] detailStrArray = new string[] { };
            string[] otherpartStrArray = new string[] { };
    
            int index = 0;
            // Example: 备注 at column 9 makes the body fields start at column 10; without 备注, index
            // falls to 0.
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注") + 1;
            var otherpartUserDefine = definelist.Where(s => s.DetailPart == 1).ToList();
                ExcelHelper. AddBillUseDefine(workbook, otherpartUserDefine, null, secondrow, index, "", true);
            #endregion

        }


        /// <summary>
        /// Applies ExcelCreateCell's insertions to the Column list: header fields go after Comment
        /// and body fields after Remarks, each block in defineList order because index advances
        /// after every insert.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            //  新增栏位 自定义
            List<int> PackBasystr = new List<int> { 6, 7, 8, 9, 10, 11, 12 };
            var DetailUserDefine = defineList.Where(s => s.DetailPart == 0).ToList();
            // If no column has DataField Comment, Find yields null; unless the list holds a null
            // entry, IndexOf gives -1, so index is 0 and the block is inserted first.
            int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (var item in DetailUserDefine)
            {
                string colname = "BillDIY_";

                if (PackBasystr.Contains(item.FiledType))      //  如果FiledType为Bascode  则 正常展示
                {
                    colname = "BillDIYFullName_";
                }
                // Example: UD3 with FiledType 7 gives BillDIYFullName_Ud3. With FiledType 2 it
                // gives BillDIY_Ud3, and MaxLength is taken from DataLen; every other type gets
                // 1000.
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
            // Remarks is found only after the header block was inserted, so its index already
            // reflects those columns.
            index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var item in DetailUserDefine)
            {
                string colname = "BillDIY_";

                if (PackBasystr.Contains(item.FiledType))      //  如果FiledType为Bascode  则 正常展示
                {
                    colname = "BillDIYFullName_";
                }
                // Body fields swap UD for UdS, so UD3 becomes BillDIY_UdS3 and differs from the
                // header field of the same name; the caption gains the 表体 prefix.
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


    }
}
