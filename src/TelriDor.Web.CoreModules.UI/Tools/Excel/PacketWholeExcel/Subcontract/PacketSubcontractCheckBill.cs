/*
 * Fills in an Excel import template for subcontract check bills and saves it under a new path.
 * PacketExcel opens the template and takes row 1 of the first sheet as the caption row and row 0
 * as the group-title row. It then marks required captions and adds drop-down lists in ProcessData,
 * and rebuilds the title merges in AddMergedRegion. ExcelCreateCell and PackTableColumn have empty
 * bodies, so the head template and the column list receive no user-defined columns.
 * PacketDetailExcel inserts body user-defined columns into a detail template whose captions sit in
 * row 0, using AddUseDefine. Several steps depend on the UserConfigSetting flags AllowSelfMadeQC
 * and allowprocessfunction.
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

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Subcontract
{
    /// <summary>
    /// Resolved by this named key. Both Packet methods return ResultOutput with Code "ERROR" on
    /// failure instead of throwing.
    /// </summary>
    [IocServiceNamedAttribute("SUBCONTRACT_STOCKCHECKBILL_VCHTYPE_PacketExcel")]
    public class PacketSubcontractCheckBill : ExcelHelper, IPacketAppManger, ITransientDependency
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
                if (!File.Exists(sourceFilePath))
                {
                    output.Code = "ERROR";
                    output.Msg = "文件不存在";
                    return output;
                }

                int exceType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                // The workbook is written after this stream closes, so CreateWorkBook must have
                // loaded the template fully into memory.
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
                    // Row 1 is passed as the helpers' headrow and row 0 as their firstrow. Inside
                    // ExcelCreateCell, ProcessData and AddMergedRegion, headrow therefore means
                    // the caption row.
                    IRow headrow = sheet.GetRow(0);
                    IRow firstrow = sheet.GetRow(1);

                    //处理自定义字段
                    ExcelCreateCell(sheet, workbook, firstrow, headrow, definelist);

                    //处理红字与下拉框
                    ProcessData(workbook, sheet, firstrow);

                    // Runs last, after the caption lookups, and rebuilds every merge in the sheet.
                    AddMergedRegion(sheet, firstrow, headrow);

                }
                // File.Create replaces any existing file at newFilePath.
                using (FileStream fileStream = File.Create(newFilePath))
                {
                    workbook.Write(fileStream, false);
                    fileStream.Close();
                }
                workbook = null;
                // On success ResultData carries the written path. Code is not set here.
                output.ResultData = newFilePath;
                return output;
            }
            catch (Exception ex)
            {
                // IO errors and failed caption lookups alike end as ERROR with the exception
                // message.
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
        /// <param name="headrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
        }

        /// <summary>
        /// 创建单据自定义列
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="ColumnList"></param>
        /// <param name="firstrow"></param>
        /// <param name="InsertIndex">插入位置</param>
        /// <param name="Name"></param>
        public static void AddUseDefine(IWorkbook workbook, List<UdColumn> ColumnList, IRow firstrow, int InsertIndex, string Name = "")
        {
            // An empty list leaves the row untouched and skips ApplyColumnStyle.
            if (ColumnList.Count <= 0)
                return;
            // Captured once, so the i-th new cell is always appended at the original end plus i,
            // even as the row grows.
            int StartCreateIndex = firstrow.LastCellNum;
            ISheet sheet = firstrow.Sheet;
            for (int i = 0; i < ColumnList.Count; i++)
            {
                int curIndex = StartCreateIndex + i;
                // Each appended cell gets a style built from that column's IsNullable flag.
                ICellStyle columnHeadStyle = CreateCellStyle(workbook, ColumnList[i].IsNullable);

                ICell NewCell = firstrow.CreateCell(curIndex);
                NewCell.CellStyle = columnHeadStyle;
                NewCell.SetCellType(CellType.String);
                // Shifts caption text one place right, from the new last cell down to just past
                // the insert point. For example, with cells 0–4, InsertIndex 3 and two columns,
                // the row ends as 0, 1, 2, A, B, old 3, old 4.
                for (int j = firstrow.LastCellNum - 1; j > InsertIndex + i; j--)
                {
                    // Cells is positional, so this lines up with column numbers only when the row
                    // has no missing cells. Only string values move; styles stay where they are.
                    firstrow.Cells[j].SetCellValue(firstrow.Cells[j - 1].StringCellValue);
                }
                // Name is used as a caption prefix, and the single caller passes an empty string.
                firstrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DisplayName);
                // The style and the width argument 20 apply to the appended column curIndex, not
                // to the column where the caption was written.
                ApplyColumnStyle(sheet, curIndex, columnHeadStyle, 20);
            }
        }

        /// <summary>
        /// 处理红字与下拉框
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            // Each of these captions is looked up in the caption row. One that is not found passes
            // -1 to RedData.
            string[] redcell = new string[] { "产成品信息", "生产类型", "产成品数量" };
            int redindex = 0;
            foreach (string item in redcell)
            {
                redindex = headrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, redindex);
            }
            // The production-type column gets a drop-down list with these three values.
            string[] IsEnabledData = new string[] { "正常", "工序加工", "返工" };
            redindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产类型");
            DropDownBoxData(sheet, redindex, IsEnabledData);

            // The quality-check drop-down is added only when AllowSelfMadeQC is on.
            if (UserConfigSetting.AllowSelfMadeQC)
            {
                redindex = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                string[] IsEnabledData2 = new string[] { "不启用", "全检", "抽检", "免检" };
                DropDownBoxData(sheet, redindex, IsEnabledData2);
            }
            // With allowprocessfunction on, three process-related columns get drop-downs, the last
            // of them offering a single "是" choice.
            if (UserConfigSetting.allowprocessfunction)
            {
                redindex = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
                string[] IsEnabledData2 = new string[] { "严格工序流程", "非严格工序流程" };
                DropDownBoxData(sheet, redindex, IsEnabledData2);
                redindex = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
                string[] producetype2 = new string[] { "计件", "计时" };
                DropDownBoxData(sheet, redindex, producetype2);
                redindex = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
                string[] producetype = new string[] { "是" };
                DropDownBoxData(sheet, redindex, producetype);

            }
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        public static void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            //将之前的合并项清空
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the remaining region indexes valid.
                sheet.RemoveMergedRegion(i);
            }

            // The finished-goods group starts at "表体车间信息" and the material group at "物料信息".
            int firstIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "表体车间信息");
            int lastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
            int LastHeadCell = headrow.LastCellNum;
            // With the process function on, the material group starts at "物料加工工序信息" instead, and
            // the material group ends before "加工工序信息" rather than at the row end.
            if (UserConfigSetting.allowprocessfunction)
            {
                lastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                LastHeadCell = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
            }
            //1.设置标题
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, firstIndex - 1));

            // Row 0 must already have cells at firstIndex and lastIndex to hold these titles.
            firstrow.GetCell(firstIndex).SetCellValue("产成品");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, firstIndex, lastIndex - 1));
            firstrow.GetCell(lastIndex).SetCellValue("物料");
            // LastHeadCell is LastCellNum (one past the end) or the process group's start, so the
            // -1 always stops on the group's last column.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, lastIndex, LastHeadCell - 1));
            if (UserConfigSetting.allowprocessfunction)
            {
                // The process title and merge run from "加工工序信息" to the last caption.
                firstrow.GetCell(LastHeadCell).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, LastHeadCell, headrow.LastCellNum - 1));

            }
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
                    // there are no red marks, drop-downs or merges.
                    IRow headrow = sheet.GetRow(0);
                    //处理自定义字段
                    ExcelCreateDetailCell(sheet, workbook, headrow, definelist);

                }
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
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow firstrow, List<UdColumn> definelist)
        {
            // Columns go after "序列号备注2". If that caption is missing, FindIndex gives -1 and
            // insertion starts at 0.
            int insertCellIndex = firstrow.Cells.FindIndex(s => s.StringCellValue == "序列号备注2");
            List<UdColumn> AppendList = definelist.Where(s => s.DetailPart == 1).ToList();
            // Only body columns (DetailPart 1) are added, with no caption prefix.
            AddUseDefine(workbook, AppendList, firstrow, insertCellIndex + 1, "");
        }

        /// <summary>
        /// 添加合并方法
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            //将之前的合并项清空
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Clears every existing merge, from the highest index down, before the title row
                // is rebuilt.
                sheet.RemoveMergedRegion(i);
            }
            // A process group is built only when both the caller's flag and allowprocessfunction
            // are on.
            IsProcedure = IsProcedure && UserConfigSetting.allowprocessfunction;
            // The material and process flags pick one of four layouts. Any leading columns before
            // the first group are merged without writing a title.
            if (IsMaterial == true && IsProcedure == true)
            {
                //1.设置标题
                int materialLastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");//之前项
                // The leading group spans column 0 up to the column before "物料加工工序信息".
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, materialLastIndex - 1));
                firstrow.GetCell(materialLastIndex).SetCellValue("物料");

                int proceLastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");//之前项
                // The material group ends at "加工工序信息", and the process group runs from there to
                // the last caption.
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialLastIndex, proceLastIndex - 1));
                firstrow.GetCell(proceLastIndex).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, proceLastIndex, headrow.LastCellNum - 1));
            }
            else if (IsMaterial == true && IsProcedure == false)
            {
                // When the process function is off, the material group starts at "物料信息" instead.
                int materialLastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");//之前项
                if (!UserConfigSetting.allowprocessfunction)
                {
                    materialLastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");//之前项
                }
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, materialLastIndex - 1));
                firstrow.GetCell(materialLastIndex).SetCellValue("物料");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialLastIndex, headrow.LastCellNum - 1));
            }
            else if (IsMaterial == false && IsProcedure == true)
            {
                // With only the process group, it runs from "加工工序信息" to the last caption.
                int proceLastIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");//之前项
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, proceLastIndex - 1));
                firstrow.GetCell(proceLastIndex).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, proceLastIndex, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither group, the whole title row becomes a single merge across every
                // caption column.
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }
        }

        /// <summary>
        /// Has an empty body, so the column list stays exactly as it was passed.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
        }
    }
}
