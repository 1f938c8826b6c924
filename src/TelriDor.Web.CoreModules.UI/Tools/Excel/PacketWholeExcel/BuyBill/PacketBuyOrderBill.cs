/*
 * Builds the purchase-order import template by loading a template workbook, inserting the
 * user-defined columns and writing the result to a new path. PacketExcel handles the bill sheet:
 * ExcelCreateCell inserts head and body custom columns next to captions found in row 1,
 * ProcessData passes the required captions to RedData and adds a quality-check dropdown, and
 * AddMergedRegion rebuilds the row-0 group merges from the final column positions, so it has to
 * run after the insertion. PacketDetailExcel does the same for a detail sheet whose captions sit
 * in row 0. PackTableColumn mirrors the custom columns into a Column list, naming each field from
 * its custom column name.
 */
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using Microsoft.Extensions.Primitives;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BuyBill
{
    /// <summary>
    /// 采购订单
    /// </summary>
    [IocServiceNamed("BUYORDER_VCHTYPE_PacketExcel")]
    public class PacketBuyOrderBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 生成表头Excel
        /// </summary>
        /// <param name="sourceFilePath">Excel模板路径</param>
        /// <param name="definelist">自定义列集合(表头 表体)</param>
        /// <param name="newFilePath">生成文件路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // The result starts with ResultOutput's defaults; success only sets ResultData, while
            // each failure path sets Code to "ERROR" and a message.
            var result = new ResultOutput();
            try
            {

                // A missing template returns before any stream is opened.
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // The type from GetExcelType is handed to CreateWorkBook, which builds the
                // workbook from the template stream.
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                // The template is opened read-only with FileShare.ReadWrite, so other processes
                // may keep it open; the workbook stays in memory after this block closes the
                // stream.
                using (var filestream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, filestream);
                    ISheet sheet = null;
                    // Only the first sheet is processed.
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // 获取前两行
                    IRow firstrow = sheet.GetRow(0);
                    // Row 0 holds the group titles and row 1 the column captions; every column
                    // lookup below searches row 1's captions.
                    IRow secondrow = sheet.GetRow(1);
                    // 生成动态列
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);
                    // Runs after ExcelCreateCell, so caption lookups find columns at their
                    // positions after the custom columns were inserted.
                    ProcessData(workbook, sheet, secondrow); 
                    // Runs last because the merge spans depend on the final positions of two
                    // captions.
                    AddMergedRegion(sheet, firstrow, secondrow);
                }
                // File.Create truncates an existing file, so no old bytes remain past the end
                // of the new workbook.
                using (FileStream fileStream = System.IO.File.Create(newFilePath))
                {
                    // Writing happens only after the template stream is closed, from the in-memory
                    // workbook.
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the helpers or from writing, becomes an error result
                // that carries the exception message.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 表头创建自定义列
        /// </summary>
        /// <param name="sheet">sheet</param>
        /// <param name="definelist">自定义列</param>
        /// <param name="workbook">工作簿</param>
        /// <param name="secondrow">倒数第二行</param>
        /// <param name="firstrow">第一行</param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            // --------------------------------- 添加表头自定义列 ---------------------------------
            // 在“摘要”列前插入首先找到在列表中的位置
            var insertHeadIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            // Head custom columns go at the index after "摘要"; for example, with "摘要" at column 5
            // they start at column 6. If the caption is missing, FindIndex gives -1 and insertion
            // starts at column 0.
            var headList = definelist.Where(s => s.DetailPart == (int)DetailPart.HomeTable).ToList();
            AddBillUseDefine(workbook, headList, firstrow, secondrow, insertHeadIndex + 1, "", false);
            // -------------------------------- 添加表体自定义列---------------------------------
            // 在 “备注” 列后面插入
            insertHeadIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            headList = definelist.Where(s => s.DetailPart == (int)DetailPart.RearsTable).ToList();
            // "表体" is passed for body columns, the same prefix PackTableColumn puts on body
            // captions.
            AddBillUseDefine(workbook, headList, firstrow, secondrow, insertHeadIndex + 1, "表体", false);
        }

        /// <summary>
        /// 处理表格数据（染色、下拉框）
        /// </summary>
        /// <param name="workbook">工作簿</param>
        /// <param name="sheet">sheet</param>
        /// <param name="secondrow">倒数第二行</param>
        /// <returns></returns>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            // Each caption's index is passed to RedData; a caption absent from row 1 passes -1.
            string[] headtitle = { "商品信息", "数量", "单价" };
            int index = 0;
            foreach (var item in headtitle)
            {
                index = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, index);
            }

            // 质检方式（不启用 全检 抽检 免检）
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
            // These four options are handed to DropDownBoxData for the "质检方式" column.
            string[] qualitycontrol = { "不启用", "全检", "抽检", "免检" };
            DropDownBoxData(sheet, index, qualitycontrol);
        }

        /// <summary>
        /// 添加合并单元格
        /// </summary>
        /// <param name="sheet">表格</param>
        /// <param name="firstrow">第一行（标题行）</param>
        /// <param name="secondrow">第二行（标题说明行）</param>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Regions are removed from last to first because each removal shifts later indices
            // down. With three regions, removing index 0 first would move the old 1 and 2 to 0 and
            // 1, and the loop would skip one.
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }
            var bodyindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体入库仓库信息");
            var footindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            // Row 0 gets three spans. With bodyindex 10, footindex 25 and LastCellNum 30 (one past
            // the last cell), they cover columns 0–9, 10–24 and 25–29. Both captions must exist,
            // with the body caption before the foot caption.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, bodyindex - 1));
            // The title goes into the first cell of the span, so row 0 must already have a cell at
            // this index.
            firstrow.GetCell(bodyindex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, bodyindex, footindex - 1));
            firstrow.GetCell(footindex).SetCellValue("表尾费用信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, footindex, secondrow.LastCellNum - 1));
        }

        /// <summary>
        /// 生成表体Excel
        /// </summary>
        /// <param name="sourceFilePath">Excel模板路径</param>
        /// <param name="IsMaterial">是否存在物料辅助属性</param>
        /// <param name="IsProcedure">是否存在工序辅助属性</param> 
        /// <param name="definelist">自定义列集合(表头 表体)</param>
        /// <param name="newFilePath">生成文件路径</param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Same flow as PacketExcel, but without ProcessData or merged regions.
            var result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (var filestream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, filestream);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // In the detail template the captions are in row 0.
                    IRow secondrow = sheet.GetRow(0);
                    // 生成动态列
                    ExcelCreateDetailCell(sheet, workbook, secondrow, definelist);
                }
                using (FileStream fileStream = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 表体明细创建自定义列
        /// </summary>
        /// <param name="sheet">sheet</param>
        /// <param name="definelist">自定义列</param>
        /// <param name="workbook">工作簿</param>
        /// <param name="secondrow">倒数第二行</param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            // --------------------------------- 添加表头自定义列 ---------------------------------
            string[] headtitle = { };
            string[] handtitle = { };
            // 在"备注"列前插入首先找到在列表中的位置
            var insertHeadIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // Only body custom columns are added here, and with no group row firstrow is passed as
            // null.
            var headList = definelist.Where(s => s.DetailPart == (int)DetailPart.RearsTable).ToList();
            // 用户自定义列 workbook 工作簿 insertRow 第几行加入数据 definelist 自定义列 insertIndex 在哪一列前插入
            AddBillUseDefine(workbook, headList, null, secondrow, insertHeadIndex + 1, "", true);
        }

        /// <summary>
        /// 单据自定义列
        /// </summary>
        /// <param name="tableColumn">固有列数据集合</param>
        /// <param name="exceType">Excel类型</param>
        /// <param name="defineList">自定义列数据集合</param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // 引用类型
            List<int> fullnamelist = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };
            // Head columns are placed after the "Comment" column; if it is missing, IndexOf gives
            // -1 and insertion starts at index 0.
            var headdefinelist = defineList.Where(s => s.DetailPart == (int)DetailPart.HomeTable).ToList();
            // 自定义列插入表头部分的末尾下标
            var insertHeadIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            // Each insertion advances the index, so the inserted columns keep defineList's order.
            foreach (var item in headdefinelist)
            {
                // FiledType values 6 to 12 get the "BillDIYFullName_" prefix; every other value
                // keeps "BillDIY_".
                var tablename = "BillDIY_";
                if (fullnamelist.Contains(item.FiledType))
                {
                    tablename = "BillDIYFullName_";
                }
                // For example, UserDefineColumnName "UD01" gives "BillDIY_Ud01"; Replace changes
                // every "UD" in the name. MaxLength takes DataLen only when FiledType is 2 and is
                // 1000 otherwise.
                var column = new Column()
                {
                    DataField = tablename + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(insertHeadIndex, column);

                insertHeadIndex += 1;
            }

            // Body columns follow "Remarks", which is looked up after the head insertions, so its
            // index already counts them.
            var handlist = defineList.Where(s => s.DetailPart == (int)DetailPart.RearsTable).ToList();
            // 自定义列插入表体部分的末尾下标
            insertHeadIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;

            foreach (var item in handlist)
            {
                var tablename = "BillDIY_";
                if (fullnamelist.Contains(item.FiledType))
                {
                    tablename = "BillDIYFullName_";
                }
                var column = new Column()
                {
                    DataField = tablename + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(insertHeadIndex, column);

                insertHeadIndex += 1;
            }
        }

    }
}
