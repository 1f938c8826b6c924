/*
 * Rewrites a bill workbook exported as Excel and saves the result under a new path. PacketExcel
 * loads the source file, takes its first sheet, treats row 0 as a group-title row and row 1 as the
 * column-caption row, then runs ExcelCreateCell, ProcessData and AddMergedRegion in that order.
 * Each step finds columns by caption text in row 1, so later steps see the row as earlier ones
 * left it. The title row is regrouped into four spans, the last being a fee group.
 * PacketDetailExcel only adds detail-part user-defined columns against row 0, and PackTableColumn
 * splices user-defined Column entries into a column list after "Comment" and "Remarks".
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
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BuyBill
{
    /// <summary>
    /// 进货单导出
    /// </summary>
    [IocServiceNamed("BUY_VCHTYPE_PacketExcel")]
    public class PacketBuyBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        //包装excel(整单)
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Code is set only on the failure paths, so success leaves it as constructed and
            // returns the output path in ResultData.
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
                // The file is opened read-only but shares ReadWrite, so a workbook that another
                // process holds open for writing can still be loaded.
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    // All edits below change this in-memory workbook; the source file is not
                    // written, only newFilePath.
                    workbook = CreateWorkBook(extTyep, fileStream);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // Row 0 carries the group titles that AddMergedRegion rewrites; row 1 carries
                    // the captions every lookup matches against.
                    IRow headerRow = sheet.GetRow(0); //第一行
                    IRow ColumRow = sheet.GetRow(1); //第二行

                    // The two later steps find columns by caption text at call time, so calling
                    // them after ExcelCreateCell lets them use the caption row with the
                    // user-defined columns already in place.
                    ExcelCreateCell(sheet, workbook, headerRow, ColumRow, definelist);
                    ProcessData(workbook, sheet, ColumRow);//处理数据
                    AddMergedRegion(sheet, headerRow, ColumRow);
                }

                // File.Create replaces any existing file at newFilePath; writing starts only after
                // the source stream has been disposed.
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
                // Any exception, whether from loading, editing or saving, is turned into an
                // "ERROR" result with its message rather than rethrown.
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
            // Head-part definitions (DetailPart 0) follow the "摘要" caption; if it is missing,
            // FindIndex returns -1 and the index passed is 0.
            var definelist_first = definelist.Where(s => s.DetailPart == 0).ToList();
            //抬头
            ExcelHelper.AddBillUseDefine(workbook, definelist_first, firstrow, secondrow, remark_index + 1, "", false);
            //备注前插入
            remark_index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // The second lookup runs after the head insertion, so the index of "备注" reflects
            // columns that call may have added. Detail-part definitions carry the "表体" prefix.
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
                // Each of the three captions is looked up in row 1 and its index passed to
                // RedData; a missing caption gives -1.
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                ExcelHelper.RedData(workbook, sheet, index);
            }
        }
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            int columnIndex, columnIndex_end, columnIndex_expend;

            //移除所有合并Region
            for (int rowIndex = sheet.NumMergedRegions - 1; rowIndex >= 0; rowIndex--)
            {
                // Regions are removed from the highest index down, since each removal shifts the
                // indices of the regions after it.
                sheet.RemoveMergedRegion(rowIndex);
            }
            //表体
            columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体入库仓库信息");
            //表尾结算
            columnIndex_end = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            //费用
            columnIndex_expend = secondrow.Cells.FindIndex(s => s.StringCellValue == "费用项目信息");
            // Four spans end just before each located caption. For example, with the warehouse
            // caption at 10, "抹零金额" at 25, "费用项目信息" at 32 and LastCellNum 40, row 0 is merged as
            // 0–9, 10–24, 25–31 and 32–39.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnIndex - 1));
            // Excel shows only the top-left cell of a merged region, so each group title goes into
            // the first cell of its span.
            firstrow.GetCell(columnIndex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnIndex, columnIndex_end - 1));
            firstrow.GetCell(columnIndex_end).SetCellValue("表尾结算信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnIndex_end, columnIndex_expend - 1));
            // The fee span runs from the fee caption to the last cell, so any columns after the
            // fee caption fall under this title.
            firstrow.GetCell(columnIndex_expend).SetCellValue("表尾费用信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnIndex_expend, secondrow.LastCellNum - 1));
        }
        // 包装excel(详情) 新单据之后废弃
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Uses the same load, edit and save flow as PacketExcel with the same error results,
            // but runs only the detail-column step and no merging.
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
                    // Row 0 serves as the caption row here, whereas PacketExcel uses row 1 for
                    // captions.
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
            // Only detail-part definitions are inserted after "备注" (at 0 if it is absent). A null
            // header row is passed, and the final flag is true.
            ExcelHelper.AddBillUseDefine(workbook, definelist_first, null, secondrow, remark_index + 1, "", true);
        }
        /// <summary>
        /// 进货单
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="exceType"></param>
        /// <param name="defineList"></param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            //数据类型是否有存在备注查询字符串
            var HaverStrSqlkeys = new List<int> { 6, 7, 8, 9, 10, 11, 12 };
            // Head columns are inserted just after "Comment". Without one, Find gives null,
            // IndexOf returns -1 when the list holds no null entry, and insertion begins at
            // position 0.
            var HeadDefineList = defineList.Where(s => s.DetailPart == 0).ToList();
            var Index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            //添加额外表头列
            foreach (var item in HeadDefineList)
            {
                var budefineStr = "BillDIY_";
                // FiledType values 6 through 12 use the "BillDIYFullName_" prefix; every other
                // type keeps "BillDIY_".
                if (HaverStrSqlkeys.Contains(item.FiledType))
                {
                    budefineStr = "BillDIYFullName_";
                }
                // For example, "UD5" with FiledType 2 and DataLen 50 gives DataField "BillDIY_Ud5"
                // with MaxLength 50; any other FiledType fixes MaxLength at 1000.
                Column column = new Column
                {
                    DataField = budefineStr + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                // Incrementing Index after each insert keeps the added columns in defineList
                // order, one after another.
                tableColumn.Insert(Index, column);
                Index += 1;
            }
            //添加额外表体列
            var DetailDefineList = defineList.Where(s => s.DetailPart == 1).ToList();
            // "Remarks" is searched for after the head loop, so its position already counts any
            // head columns placed before it.
            Index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var item in DetailDefineList)
            {
                var budefineStr = "BillDIY_";
                if (HaverStrSqlkeys.Contains(item.FiledType))
                {
                    budefineStr = "BillDIYFullName_";
                }
                // Detail captions get the "表体" prefix, and data fields use the "UdS" form, e.g.
                // "UD5" becomes "BillDIY_UdS5". Replace changes every "UD" in the name, and the
                // result stays distinct from a head field built from the same definition name.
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
