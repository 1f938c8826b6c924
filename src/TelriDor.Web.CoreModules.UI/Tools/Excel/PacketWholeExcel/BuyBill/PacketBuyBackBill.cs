/*
 * Rewrites a bill workbook exported as Excel and saves the result under a new path. PacketExcel
 * loads the source file, takes its first sheet, treats row 0 as a group-title row and row 1 as the
 * column-caption row, then runs ExcelCreateCell, ProcessData and AddMergedRegion in that order
 * before writing the workbook out. Each step finds its columns by matching caption text in row 1,
 * so a later step sees that row as the earlier steps left it. PacketDetailExcel runs a shorter
 * path that only adds detail-part user-defined columns against row 0. PackTableColumn works on a
 * column list instead of a workbook, splicing user-defined Column entries in after the "Comment"
 * and "Remarks" entries.
 */
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NPOI.HSSF.UserModel;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using NPOI.SS.Util;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Security.Cryptography;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BuyBill
{
    [IocServiceNamed("BUYBACK_VCHTYPE_PacketExcel")]
    public class PacketBuyBackBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        //包装excel(整单)
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Code is set only on the failure paths below, so success leaves it as the constructor
            // set it and carries the output path in ResultData.
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                IWorkbook workbook = null;
                int extTyep = GetExcelType(sourceFilePath);
                // The source is opened read-only with FileShare.ReadWrite, so a file that another
                // process still has open for writing can still be read.
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The workbook is built while the stream is open, and every later edit acts on
                    // this in-memory object; only newFilePath is ever written.
                    workbook = CreateWorkBook(extTyep, fileStream);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // Row 0 holds the group titles that AddMergedRegion later rewrites; row 1
                    // holds the captions that every lookup below searches.
                    IRow headerRow = sheet.GetRow(0); //第一行
                    IRow ColumRow = sheet.GetRow(1); //第二行

                    // ProcessData and AddMergedRegion look columns up by caption text at call
                    // time, so running them after ExcelCreateCell lets them see the caption row as
                    // it stands once the user-defined columns are added.
                    ExcelCreateCell(sheet, workbook, headerRow, ColumRow, definelist);
                    ProcessData(workbook, sheet, ColumRow);//处理数据
                    AddMergedRegion(sheet, headerRow, ColumRow);
                }

                // File.Create overwrites any existing file at newFilePath, and the write happens
                // only after the source stream has been closed.
                using (FileStream fileStream = File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                //清除工作薄
                workbook = null;
                result.ResultData = newFilePath;

                return result;
            }
            catch (Exception e)
            {
                // Any exception from reading, editing or writing becomes an "ERROR" result
                // carrying the exception message, so callers never see it thrown.
                result.Code = "ERROR";
                result.Msg = e.Message;

                return result;
            }

        }
        //插入数据
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            //摘要前插入
            int remark_index = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            // Head-part definitions (DetailPart 0) are placed after the "摘要" caption; when that
            // caption is absent, FindIndex gives -1 and the index passed becomes 0.
            var definelist_first = definelist.Where(s => s.DetailPart == 0).ToList();
            //抬头
            ExcelHelper.AddBillUseDefine(workbook, definelist_first, firstrow, secondrow, remark_index + 1, "", false);
            //备注前插入
            remark_index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // "备注" is searched only after the head insertion, so its index includes any columns
            // that call added; detail-part definitions get the "表体" prefix.
            definelist_first = definelist.Where(s => s.DetailPart == 1).ToList();
            //表体
            ExcelHelper.AddBillUseDefine(workbook, definelist_first, firstrow, secondrow, remark_index + 1, "表体", false);
        }
        // 处理数据的方法
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            string[] strings = new string[] { "商品信息", "数量", "单价" };
            int index = 0;

            foreach (var item in strings)
            {
                // Each caption's column index is handed to RedData; a caption missing from row 1
                // passes -1.
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                ExcelHelper.RedData(workbook, sheet, index);
            }
        }
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            int columnIndex, columnIndex_end;

            //移除所有合并Region
            for (int rowIndex = sheet.NumMergedRegions - 1; rowIndex >= 0; rowIndex--)
            {
                // Regions are removed from the last index down, because removing one shifts the
                // indices of every region after it.
                sheet.RemoveMergedRegion(rowIndex);
            }
            //表体
            columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");
            //表尾结算
            columnIndex_end = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            // Row 0 is cut into spans that end just before each located caption. For example, with
            // the warehouse caption at 10, "抹零金额" at 25 and LastCellNum 30 (one past the last
            // cell), the spans are 0–9, 10–24 and 25–29.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnIndex - 1));
            // A merged region displays its top-left cell, so each group title is written into the
            // first cell of its span.
            firstrow.GetCell(columnIndex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnIndex, columnIndex_end - 1));
            firstrow.GetCell(columnIndex_end).SetCellValue("表尾结算信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnIndex_end, secondrow.LastCellNum - 1));
        }
        // 包装excel(详情) 新单据之后废弃
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Follows the same open, edit and save flow as PacketExcel and returns the same kinds
            // of results, but it has a single edit step and does no merging.
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                IWorkbook workbook = null;
                int extTyep = GetExcelType(sourceFilePath);
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(extTyep, fileStream);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // Row 0 is handed to ExcelCreateDetailCell as its caption row, unlike
                    // PacketExcel, which searches row 1.
                    var firstRow = sheet.GetRow(0);
                    //设置表头，列头等
                    ExcelCreateDetailCell(sheet, workbook, firstRow, definelist);
                }

                using (FileStream fileStream = File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                //清除工作薄
                workbook = null;
                result.ResultData = newFilePath;

                return result;
            }
            catch (Exception e)
            {
                result.Code = "ERROR";
                result.Msg = e.Message;

                return result;
            }
        }
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            string[] strings = new string[] { };
            string[] strings1 = new string[] { };
            int remark_index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            var definelist_first = definelist.Where(s => s.DetailPart == 1).ToList();
            // Only detail-part definitions are added, after "备注" (index 0 if that caption is
            // absent). No header row is passed, and the final flag is true.
            ExcelHelper.AddBillUseDefine(workbook, definelist_first, null, secondrow, remark_index + 1, "", true);
        }
        /// <summary>
        /// 进销价退
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="exceType"></param>
        /// <param name="defineList"></param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            //数据类型是否有存在备注查询字符串
            var HaverStrSqlkeys = new List<int> { 6, 7, 8, 9, 10, 11, 12 };
            // Head columns go right after "Comment". If no such column exists, Find returns null,
            // IndexOf yields -1 while the list holds no null entry, and insertion starts at 0.
            var HeadDefineList = defineList.Where(s => s.DetailPart == 0).ToList();
            var Index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            //添加额外表头列
            foreach (var item in HeadDefineList)
            {
                var budefineStr = "BillDIY_";
                // Field types 6 through 12 switch the data-field prefix from "BillDIY_" to
                // "BillDIYFullName_".
                if (HaverStrSqlkeys.Contains(item.FiledType))
                {
                    budefineStr = "BillDIYFullName_";
                }
                // For example, "UD3" with FiledType 7 becomes "BillDIYFullName_Ud3". MaxLength
                // uses DataLen only for FiledType 2 and is otherwise 1000.
                Column column = new Column
                {
                    DataField = budefineStr + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                // Index advances after each insert, so the new columns keep defineList order
                // instead of ending up reversed.
                tableColumn.Insert(Index, column);
                Index += 1;
            }
            //添加额外表体列
            var DetailDefineList = defineList.Where(s => s.DetailPart == 1).ToList();
            // "Remarks" is located after the head loop, so its index already includes any head
            // columns inserted ahead of it.
            Index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var item in DetailDefineList)
            {
                var budefineStr = "BillDIY_";
                if (HaverStrSqlkeys.Contains(item.FiledType))
                {
                    budefineStr = "BillDIYFullName_";
                }
                // Detail fields differ from head fields by the "表体" caption prefix and by the
                // "UdS" form, e.g. "UD3" becomes "BillDIY_UdS3". This keeps them apart from a head
                // field with the same name.
                var longcaption = "表体" + item.DisplayName;
                Column column = new Column
                {
                    DataField = budefineStr + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = longcaption,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(Index, column);
                Index += 1;
            }
        }
    }
}
