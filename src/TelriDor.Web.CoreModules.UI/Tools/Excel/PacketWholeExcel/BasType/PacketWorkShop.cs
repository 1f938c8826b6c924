/*
 * Rewrites a workshop Excel template and writes the result to a new path. It opens the first sheet
 * and adds the user-defined columns after the last existing column via AddBaseUseDefine. It then
 * labels and merges that custom band in row 0. Row 1 carries the column names and row 0 the group
 * titles. PacketBaseExcel is the only working entry point: PacketExcel and PacketDetailExcel
 * reject the call, and PackTableColumn changes nothing.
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
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BasType
{
    /// <summary>
    /// 打包表头 根据不同需求打包Excel表头
    /// </summary>
    [IocServiceNamed("WorkShop_PacketExcel")]
    public class PacketWorkShop : ExcelHelper, IPacketAppManger
    {
 
        /// <summary>
        /// 重新打包导出异常单据excel表格
        /// </summary>
        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist,string newFilePath)
        {
            // Missing file, missing sheet and exceptions all set Code to "ERROR" with Msg; success
            // puts newFilePath in ResultData.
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
                // The source file is opened for reading only; File.Create below overwrites
                // whatever sits at newFilePath.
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
                    // These rows are passed to the helpers swapped, so their headrow parameter is
                    // the column-name row 1 and firstrow is the title row 0.
                    IRow headrow = sheet.GetRow(0);
                    IRow firstrow = sheet.GetRow(1);
                    // 基础部分

                    ExcelCreateDetailCell(sheet, workbook, firstrow, headrow, definelist);
                    // Must follow the insertion, since the merge range ends at the row's new last
                    // cell.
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
            // The number of cells is used as the insertion index, placing the custom columns after
            // the current last column. For example, 8 cells start them at column 8, provided the
            // row has no gaps.
            int headLength = headrow.Cells.Count();
            AddBaseUseDefine(workbook, definelist, headrow, firstrow, headLength);

        }

        /// <summary>
        /// 合并第一行表头
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="definelist">自定义属性</param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            // Merged regions already in the sheet are left alone; only the custom band is added
            // here.
            int spacingLength;

            // "备注" anchors the band: the title goes in the following column and the merge runs to
            // the row's last cell.
            spacingLength = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            //用户自定义
            if (definelist.Count > 0)
            {
                // With "备注" at 4, two custom fields and LastCellNum 7, column 5 is titled and
                // columns 5–6 merge; a single field is titled but not merged.
                firstrow.GetCell(spacingLength + 1).SetCellValue("自定义属性");
                if (definelist.Count > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, spacingLength + 1, headrow.LastCellNum - 1));
                }
            }
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            // Workshops are packaged only through PacketBaseExcel, so this entry point rejects the
            // call.
            throw new NotSupportedException();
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
        /// Leaves tableColumn unchanged for workshops.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<PacketColumnList.UdColumn> defineList)
        {

        }
    }
}
