/*
 * Rewrites a QC-item Excel template and saves it to a new path. It loads the first sheet,
 * optionally appends three QC-scope columns, each given to DropDownBoxData with "是", and adds
 * user-defined columns through AddBaseUseDefine. It then rebuilds the merged group titles in row
 * 0. The QC columns appear only when SysDataSetting.ProdcutClassify is "1" or "999" and at least
 * one of the three QC permissions in UserConfigSetting is on. The cell-creation and merge methods
 * test this same condition, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BasType
{
    /// <summary>
    /// 打包表头 根据不同需求打包Excel表头
    /// </summary>
    [IocServiceNamed("QcItem_PacketExcel")]
    public class PacketQcItem : ExcelHelper, IPacketAppManger
    {
        /// <summary>
        /// 打包数据
        /// </summary>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            // QC items are packaged only through PacketBaseExcel; PacketExcel and
            // PacketDetailExcel reject the call.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 重新打包导出异常单据excel表格
        /// </summary>
        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist,string newFilePath)
        {
            // Every failure path sets Code to "ERROR" with a message in Msg; success leaves Code
            // as created and returns newFilePath in ResultData.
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
                // The source file is only read; the changed workbook goes to newFilePath below,
                // and File.Create overwrites any file already there.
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
                    // Row 0 is passed in the second row position and row 1 in the first. Inside
                    // the helpers, the parameter headrow is therefore the column-name row 1, and
                    // firstrow is the group-title row 0.
                    IRow headrow = sheet.GetRow(0);
                    IRow firstrow = sheet.GetRow(1);
                    // 基础部分
                    ExcelCreateDetailCell(sheet, workbook, firstrow, headrow, definelist);
                    // Runs after the columns are added, since it finds "备注" and "委外加工" at their
                    // final positions.
                    AddMergedDetailRegion(sheet, firstrow, headrow, definelist);
                }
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
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }
        }


        /// <summary>
        /// 表体
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="workbook"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            // One style serves all three appended QC columns: "@" text format, bold 宋体, centred
            // both ways.
            ICellStyle iCellStyle = workbook.CreateCellStyle();
            iCellStyle.DataFormat = workbook.CreateDataFormat().GetFormat("@");
            //设置表头样式
            IFont iFont = workbook.CreateFont();
            iFont.IsBold = true;
            iFont.FontName = "宋体";
            iCellStyle.SetFont(iFont);
            iCellStyle.Alignment = HorizontalAlignment.Center;
            iCellStyle.VerticalAlignment = VerticalAlignment.Center;
            string[] quanzi = new string[0];
            // The custom-column insertion point defaults to just after "备注" and moves later if QC
            // columns are added.
            int beizhuindex = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
            {
                if (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC)
                {
                    quanzi = ["采购", "生产", "委外加工",];
                    // IsLastOne is true, so the three names are appended after the current last
                    // column and InsertIndex is not used.
                    AddField(iCellStyle, quanzi, headrow, firstrow, beizhuindex + 1, "", true);
                    //增加下拉列
                    string[] headData = new[] { "是", };
                    beizhuindex = headrow.Cells.FindIndex(s => s.StringCellValue == "采购");
                    DropDownBoxData(sheet, beizhuindex, headData);

                    beizhuindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产");
                    DropDownBoxData(sheet, beizhuindex, headData);

                    // After this lookup, beizhuindex points at "委外加工", so the custom columns are
                    // inserted after the last QC column rather than after "备注".
                    beizhuindex = headrow.Cells.FindIndex(s => s.StringCellValue == "委外加工");
                    DropDownBoxData(sheet, beizhuindex, headData);
                }
            }
            // Without QC columns, beizhuindex still holds the "备注" position; if "备注" is missing it
            // is -1 and the insertion index is 0.
            AddBaseUseDefine(workbook, definelist, headrow, firstrow, beizhuindex + 1);
        }

        /// <summary>
        /// 合并第一行表头
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="definelist">自定义属性</param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            //清除之前的合并列
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // All earlier merges are dropped, removing from the top index down so the
                // shrinking list keeps valid indices.
                sheet.RemoveMergedRegion(i);
            }
            int spacingLength;

            spacingLength = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // The first band runs from column 0 through "备注" inclusive; with "备注" at 7 it covers
            // 0–7.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, spacingLength));

            // Same test as in ExcelCreateDetailCell, so the QC band is built exactly when the QC
            // columns were added.
            if ((SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                && (UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC))
            {
                //质检范围
                firstrow.GetCell(spacingLength + 1).SetCellValue("质检范围");
                // The QC band spans from the column after "备注" to "委外加工", and spacingLength moves
                // to its end so the custom band starts after it.
                int workgroup = headrow.Cells.FindIndex(s => s.StringCellValue == "委外加工");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, spacingLength + 1, workgroup));
                spacingLength = workgroup;
            }
            //用户自定义
            if (definelist.Count > 0)
            {
                // The custom band title goes in the first column after the previous band. With
                // "备注" at 7, no QC columns and LastCellNum 10, it covers 8–9.
                firstrow.GetCell(spacingLength + 1).SetCellValue("自定义属性");
                // A single custom column gets the title but no merge, since the range would cover
                // one cell.
                if (definelist.Count > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, spacingLength + 1, headrow.LastCellNum - 1));
                }
            }
        }
        /// <summary>
        /// 新增单列
        /// </summary>
        /// <param name="cellStyle">列样式</param>
        /// <param name="DataField">列名</param>
        /// <param name="headrow">表头行</param>
        /// <param name="firstrow">表头行上面一行</param>
        /// <param name="InsertIndex"></param>
        /// <param name="Name"></param>
        /// <param name="IsLastOne"></param>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // Does nothing for an empty name list or a missing row.
            if (DataField.Length == 0 || headrow == null || firstrow == null)
            {
                return;
            }
            // LastCellNum is one past the last cell, so each new cell is created at the right edge
            // of both rows.
            int columnindex = headrow.LastCellNum;
            ISheet sheet = headrow.Sheet;
            //头部行
            for (int u = 0; u < DataField.Length; u++)
            {
                int index = columnindex + u;
                ICell cell = headrow.CreateCell(index);
                cell.CellStyle = cellStyle;
                cell.SetCellType(CellType.String);
                ICell firstcell = firstrow.CreateCell(index);
                firstcell.CellStyle = cellStyle;
                firstcell.SetCellType(CellType.String);
                // The group-title cell above each new column is left blank; AddMergedDetailRegion
                // writes the band titles later.
                firstcell.SetCellValue("");
                if (IsLastOne)
                {
                    cell.SetCellValue(Name + DataField[u]);

                }
                else
                {
                    //挪位置
                    for (int v = headrow.LastCellNum - 1; v > InsertIndex + u; v--)
                    {
                        // For a row A,B,C with "X" inserted at 1, a cell is created at 3, the loop
                        // copies C into 3 and B into 2, and X lands in 1, giving A,X,B,C. Only the
                        // header text moves. Cells holds list positions, which match column
                        // numbers only when the row has no gaps.
                        headrow.Cells[v].SetCellValue(headrow.Cells[v - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + u].SetCellValue(Name + DataField[u]);
                }

                // The style is applied to the column where the cell was created, not to the
                // insertion point.
                ApplyColumnStyle(sheet, index, cellStyle);
            }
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
            throw new NotSupportedException();
        }

        /// <summary>
        /// 打包表头
        /// </summary>
        /// <param name="tableColumn"></param>
        /// <param name="exceType"></param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<PacketColumnList.UdColumn> defineList)
        {

        }
    }
}
