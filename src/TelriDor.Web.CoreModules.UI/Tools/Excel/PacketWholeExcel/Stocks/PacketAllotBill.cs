/*
 * Fills in an Excel import template for allot bills and saves it under a new path. PacketExcel
 * opens the template, takes row 1 of the first sheet as the caption row and row 0 as the
 * group-title row, and then calls three steps in order. ExcelCreateCell inserts user-defined
 * columns, ProcessData marks required captions, and AddMergedRegion rebuilds the title merges from
 * the final caption positions. PacketDetailExcel does the same for a detail template whose
 * captions sit in row 0, and only inserts columns. PackTableColumn applies the same user-defined
 * columns to an in-memory column list instead of a sheet.
 */
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web;
using System.IO;
using TelriDor.Web.Core;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using ICSharpCode.SharpZipLib.Zip;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks
{
    /// <summary>
    /// Resolved by this named key. Both Packet methods report failure through the returned
    /// ResultOutput rather than by throwing.
    /// </summary>
    [IocServiceNamedAttribute("ALLOT_VCHTYPE_PacketExcel")]
    public class PacketAllotBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 打包基本档案所有列模板并导出
        /// </summary>
        /// <param name="sourceFilePath">模板文件路径</param>
        /// <param name="definelist">自定义列表(UD列)</param>
        /// <param name="newFilePath">新文件路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput output = new ResultOutput();
            try
            {
                // A missing template returns ERROR before any output file is created.
                if (!File.Exists(sourceFilePath))
                {
                    output.Code = "ERROR";
                    output.Msg = "文件不存在";
                    return output;
                }

                int exceType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                // The workbook is written after this stream is closed, so CreateWorkBook must have
                // read the whole template into memory by then.
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(exceType, fileStream);

                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    // Returning here inside the using block still disposes the template stream.
                    if (sheet == null)
                    {
                        output.Code = "ERROR";
                        output.Msg = "Excel中的工作薄不存在";
                        return output;
                    }
                    // Every caption lookup below searches row 1, and only AddMergedRegion writes
                    // to row 0.
                    IRow headrow = sheet.GetRow(0);
                    // Order matters: inserting columns shifts captions, so ProcessData and
                    // AddMergedRegion must run afterwards to find the final positions.
                    IRow firstrow = sheet.GetRow(1);
                    //处理自定义字段
                    ExcelCreateCell(sheet, workbook, headrow, firstrow, definelist);

                    //处理红字与下拉框
                    ProcessData(workbook, sheet, firstrow);

                    // Runs last because its merge ranges depend on the caption positions after
                    // insertion.
                    AddMergedRegion(sheet, headrow, firstrow);

                }
                // File.Create replaces any existing file at newFilePath.
                using (FileStream fileStream = File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                workbook = null;
                // On success the written path is returned in ResultData. Code is left at whatever
                // ResultOutput starts with.
                output.ResultData = newFilePath;
                return output;
            }
            catch (Exception ex)
            {
                // Any exception, whether from file access or from a caption lookup, ends here as
                // ERROR carrying the exception message.
                output.Code = "ERROR";
                output.Msg = ex.Message;
                return output;
            }
        }

        /// <summary>
        /// 创建单据自定义列
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="workbook"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            //表体自定义列
            int insertCellIndex = 0;
            // FindIndex returns -1 when no cell reads "摘要", which makes the insert position 0, the
            // start of the row.
            insertCellIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            // DetailPart 0 marks head-level columns. They go straight after the "摘要" caption.
            List<UdColumn> AppendList = definelist.Where(s => s.DetailPart == 0).ToList();
            AddBillUseDefine(workbook, AppendList, firstrow, secondrow, insertCellIndex + 1);
            // This is looked up after the head columns were inserted, so the index already
            // reflects the shift. For example, "备注" at 8 becomes 10 after two head columns are
            // inserted before it.
            insertCellIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            AppendList = definelist.Where(s => s.DetailPart == 1).ToList();
            // Body columns (DetailPart 1) go after "备注" and are given the "表体" caption prefix.
            AddBillUseDefine(workbook, AppendList, firstrow, secondrow, insertCellIndex + 1, "表体");
        }






        /// <summary>
        /// 处理红字与下拉框
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="secondrow"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            ////明细表
            string[] redcell = new string[] { "商品信息", "数量" };
            int redindex = 0;
            foreach (string item in redcell)
            {
                // A caption that is missing from row 1 passes -1 to RedData.
                redindex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, redindex);
            }
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="firstrow"></param>
        /// <param name="secondrow"></param>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            //将之前的合并项清空
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the indexes of the regions not yet
                // removed unchanged.
                sheet.RemoveMergedRegion(i);
            }
            // The "表体出库仓库信息" caption marks where the body columns begin, and so splits the head
            // group from the body group.
            int firstIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");

            ////1.设置标题
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, firstIndex - 1));
            // Row 0 must already have a cell at this column. Say the caption is at 12: the head
            // group spans 0–11 and "表体信息" is written into cell 12.
            firstrow.GetCell(firstIndex).SetCellValue("表体信息");
            // LastCellNum is one past the last cell, so with 30 caption cells this merges columns
            // 12–29.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, firstIndex, secondrow.LastCellNum - 1));
        }
        /// <summary>
        /// 打包表体所有列模板并导出
        /// </summary>
        /// <param name="sourceFilePath">模板文件路径</param>
        /// <param name="newFilePath">新文件路径</param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput output = new ResultOutput();
            try
            {


                if (!File.Exists(sourceFilePath))
                {
                    output.Code = "ERROR";
                    output.Msg = "文件不存在";
                    return output;
                }

                int exceType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(exceType, fileStream);

                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        output.Code = "ERROR";
                        output.Msg = "Excel中的工作薄不存在";
                        return output;
                    }
                    // In the detail template the captions are in row 0. Only columns are inserted:
                    // there are no red marks or merges.
                    IRow headrow = sheet.GetRow(0);
                    //处理自定义字段
                    ExcelCreateDetailCell(sheet, workbook, headrow, definelist);

                }
                // The workbook is written only if the sheet check passed.
                using (FileStream fileStream = File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                workbook = null;
                output.ResultData = newFilePath;
                return output;
            }
            catch (Exception ex)
            {
                output.Code = "ERROR";
                output.Msg = ex.Message;
                return output;
            }
        }

        /// <summary>
        /// 创建单据自定义列
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="workbook"></param>
        /// <param name="secondrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            // A missing "备注" gives -1, so columns are inserted at position 0.
            int CommentIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            List<UdColumn> AppendList = definelist.Where(s => s.DetailPart == 1).ToList();
            // Only body columns are added, after "备注", with null in place of the title row and an
            // empty caption prefix.
            AddBillUseDefine(workbook, AppendList, null, secondrow, CommentIndex + 1, "", true);
        }



        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // A column whose FiledType is in this set gets the "BillDIYFullName_" prefix; any
            // other gets "BillDIY_".
            List<int> UserDefineClass = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };
            var UDList = defineList.Where(s => s.DetailPart == 0).ToList();
            // If no column has DataField "Comment", Find yields null, IndexOf gives -1, and
            // insertion starts at 0.
            int comentindex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (UdColumn dife in UDList)
            {
                string DataField = "BillDIY_";
                if (UserDefineClass.Contains(dife.FiledType))
                {
                    DataField = "BillDIYFullName_";
                }
                // For example, a head column named "UD3" with a FiledType outside the set gets
                // DataField "BillDIY_Ud3". Every "UD" in the name is replaced.
                Column cl = new Column()
                {
                    DataField = DataField + dife.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = dife.DisplayName,
                    IsUserDefine = true,
                    MaxLength = dife.FiledType == 2 ? dife.DataLen : 1000,
                    DetailPart = dife.DetailPart,
                    DataType = GetDataTypeByDataTypeID(dife.DataTypeID)
                };
                // Advancing the index keeps the inserted columns in the order of defineList.
                tableColumn.Insert(comentindex, cl);
                comentindex++;
            }
            UDList = defineList.Where(s => s.DetailPart == 1).ToList();
            // Found after the head insertions, so this index already accounts for them.
            comentindex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (UdColumn dife in UDList)
            {
                string DataField = "BillDIY_";
                if (UserDefineClass.Contains(dife.FiledType))
                {
                    DataField = "BillDIYFullName_";
                }
                // The same name "UD3" on a body column becomes "BillDIY_UdS3", and its caption is
                // prefixed with "表体".
                Column cl = new Column()
                {
                    DataField = DataField + dife.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + dife.DisplayName,
                    IsUserDefine = true,
                    MaxLength = dife.FiledType == 2 ? dife.DataLen : 1000,
                    DetailPart = dife.DetailPart,
                    DataType = GetDataTypeByDataTypeID(dife.DataTypeID)
                };
                tableColumn.Insert(comentindex, cl);
                comentindex++;
            }
        }
    }
}
