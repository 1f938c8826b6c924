/*
 * Rewrites a gathering-bill Excel template and saves the result to a new path. It loads the first
 * sheet and inserts user-defined columns after the summary and remark columns. It then passes two
 * named columns to RedData and rebuilds the merged title cells in row 0. Row 1 holds the column
 * names and row 0 the group titles. Each step finds its columns by header text, so the steps must
 * run in this order, after earlier insertions have moved the columns. PackTableColumn applies the
 * same DetailPart split to an in-memory column list instead of a sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using Microsoft.Extensions.Logging;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Arap
{
    /// <summary>
    /// 打包收款单
    /// </summary>
    [IocServiceNamed("GATHERING_VCHTYPE_PacketExcel")]
    public class PacketGatheringBill : ExcelHelper, IPacketAppManger
    {
        /// <summary>
        /// 打包数据
        /// </summary>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<PacketColumnList.UdColumn> definelist,string  newFilePath)
        {
            // Callers tell success from failure by Code: every failure path below sets it to
            // "ERROR" and fills Msg, while success only sets ResultData to newFilePath.
            ResultOutput resultOutput = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {//判断要导入的文件是否存在
                    resultOutput.Code = "ERROR";
                    resultOutput.Msg = "文件不存在";
                    return resultOutput;
                }
                //获取Excel类型
                int excelType = GetExcelType(sourceFilePath);

                IWorkbook workbook = null;
                // The workbook built here is still used after this stream is disposed, so the
                // source file is only read and every change goes to newFilePath.
                using (FileStream stream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))//Excel源文件
                {
                    //创建工作簿
                    workbook = CreateWorkBook(excelType, stream);
                    ISheet sheet = null;
                    //第一个工作表
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {//判断要导入的Excel是否存在工作薄；若不存在抛出异常
                        resultOutput.Code = "ERROR";
                        resultOutput.Msg = "Excel中的工作薄不存在";
                        return resultOutput;
                    }
                    // Row 0 holds the merged group titles and row 1 the column names; the helpers
                    // below look up columns by the text in row 1.
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    //自定义字段
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);
                    //设置混合式原币金额为红色
                    ProcessData(workbook, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);
                }
                // File.Create replaces any file already at newFilePath.
                using (FileStream stream = File.Create(newFilePath))//Excel目标文件
                {
                    workbook.Write(stream);
                    stream.Close();
                }
                workbook = null;
                resultOutput.ResultData = newFilePath;
                return resultOutput;
            }
            catch (Exception ex)
            {
                resultOutput.Code = "ERROR";
                // Any exception, including one thrown inside a helper, comes back as Msg instead
                // of propagating.
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }
        }

        /// <summary>
        /// Inserts header custom fields (DetailPart 0) after "摘要" and detail custom fields
        /// (DetailPart 1) after "备注", passing "表体" for the second group. The "备注" lookup runs after
        /// the first insertion, so it finds that column at its shifted position. If a name is
        /// missing, FindIndex gives -1 and the insertion index becomes 0.
        /// </summary>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<PacketColumnList.UdColumn> definelist)
        {

            // FindIndex works on the row's cell list, so the position equals the column number
            // only while the row has no gaps.
            int spacingLength = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            List<PacketColumnList.UdColumn> udDefineList = definelist.Where(s => s.DetailPart == 0).ToList();
            AddBillUseDefine(workbook, udDefineList, firstrow, secondrow, spacingLength + 1);
            spacingLength = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            udDefineList = definelist.Where(s => s.DetailPart == 1).ToList();
            AddBillUseDefine(workbook, udDefineList, firstrow, secondrow, spacingLength + 1, "表体");
        }

        /// <summary>
        /// Looks up "账户信息" and then "原币金额" in the column-name row and hands each index to RedData,
        /// one call per name; a missing name passes -1.
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            string[] ColNames = { "账户信息", "原币金额", };//字段名
            int beizhuindex = 0;
            foreach (var item in ColNames)
            {
                beizhuindex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, beizhuindex);
            }
        }

        /// <summary>
        /// Rebuilds the row-0 group titles from scratch. The first band covers column 0 up to the
        /// one before "账户信息". The second band, titled "表体信息", runs from "账户信息" to the one before
        /// "抹零金额". For example, with "账户信息" at 12 and "抹零金额" at 20, the bands are 0–11 and 12–19.
        /// This must run after the custom columns are inserted, because it reads positions from the
        /// final header.
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            //清除之前的合并列
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the remaining indices valid while the
                // list shrinks.
                sheet.RemoveMergedRegion(i);
            }
            int accountIndex, fixedCol;
            //静态字段
            accountIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "账户信息");
            fixedCol = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            // Row 0 must already have a cell at the "账户信息" column, because the title is written
            // into that existing cell.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, accountIndex - 1));
            //表体
            firstrow.GetCell(accountIndex).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, accountIndex, fixedCol - 1));
        }

        /// <summary>
        /// 导出明细
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="definelist"></param>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            // Gathering bills are packaged through PacketExcel; this entry point and
            // PacketBaseExcel reject the call.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 重新打包导出异常单据excel表格
        /// </summary>
        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 打包表头
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="exceType"></param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<PacketColumnList.UdColumn> defineList)
        {
            //对应非文本字段
            List<int> noTextField = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };
            // Header custom fields go after the "Comment" column and detail ones after "Remarks".
            // Each group keeps defineList order because index advances after every insert.
            List<PacketColumnList.UdColumn> udList = defineList.Where(s => s.DetailPart == 0).ToList();
            // If "Comment" is absent, Find returns null, IndexOf gives -1, and the fields go to
            // the front of the list.
            int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;//表头自定义属性起点
            foreach (var item in udList)
            {
                string dataField = "BillDIY_";
                // Field types 6 to 12 bind to the BillDIYFullName_ column instead of BillDIY_.
                if (noTextField.Contains(item.FiledType))
                {
                    dataField = "BillDIYFullName_";
                }
                // For example, a header field "UD3" of type 2 with DataLen 50 becomes DataField
                // "BillDIY_Ud3" with MaxLength 50; any other type gets MaxLength 1000.
                Column column = new Column()
                {
                    DataField = dataField + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(index, column);
                index++;
            }
            //表体
            udList = defineList.Where(s => s.DetailPart == 1).ToList();
            // This lookup runs after the header inserts, so "Remarks" is found at its shifted
            // position.
            index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;//表体自定义属性起点
            foreach (var item in udList)
            {
                string dataField = "BillDIY_";
                if (noTextField.Contains(item.FiledType))
                {
                    dataField = "BillDIYFullName_";
                }
                // Detail fields use "UdS" in the field name and prefix the caption with "表体", so
                // "UD3" becomes "BillDIY_UdS3" and stays distinct from the header field built from
                // the same name.
                Column column = new Column()
                {
                    DataField = dataField + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(index, column);
                index++;
            }
        }
    }
}
