/*
 * Prepares the business-partner import template by opening the source workbook, appending
 * user-defined columns to the caption row of the first sheet, and saving the workbook under
 * newFilePath. PacketBaseExcel reads row 0 as the group-title row and row 1 as the caption row. It
 * adds the columns through ExcelCreateDetailCell, and only then labels and merges the custom group
 * with AddMergedDetailRegion, which depends on the widened caption row. Errors are reported
 * through ResultOutput.Code and Msg instead of being thrown.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XWPF.UserModel;
using System.IO;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BasType
{
    /// <summary>
    /// 往来单位模板 用的是 基础模板
    /// </summary>
    [IocServiceNamed("Btype_PacketExcel")]
    public class PacketBtype : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// Returns Code "ERROR" with a message when the file is missing, the first sheet is null or
        /// anything throws. Otherwise ResultData is newFilePath.
        /// </summary>
        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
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

                var ExcelType = GetExcelType(sourceFilePath);

                IWorkbook workbook = null;

                // The source stream is only read, and it is disposed before the output file is
                // created.
                using (var fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(ExcelType, fileStream);

                    ISheet sheet = null;

                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        output.Code = "ERROR";
                        output.Msg = "Excel中的工作薄不存在";
                        return output;
                    }

                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    // The caption row goes in as headrow and the title row as firstrow.
                    ExcelCreateDetailCell(sheet, workbook, secondrow, firstrow, definelist);
                    AddMergedDetailRegion(sheet, secondrow, firstrow, definelist);
                }

                // File.Create truncates an existing file at newFilePath.
                using (FileStream fileStreams = File.Create(newFilePath))
                {
                    workbook.Write(fileStreams, false);
                    fileStreams.Close();
                }

                workbook = null;
                output.ResultData = newFilePath;
            }
            catch (Exception ex)
            {
                output.Code = "ERROR";
                output.Msg = ex.Message;
            }

            return output;
        }

        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            // Passing the current cell count puts custom columns after the last existing caption.
            // A row with 12 cells gives position 12.
            var pos = headrow.Cells.Count();
            AddBaseUseDefine(workbook, definelist, headrow, firstrow, pos);

        }

        /// <summary>
        /// 有自定义列时 在联系人备注后的首行标记【自定义属性】并合并自定义列表头
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="definelist"></param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            // The custom group starts right after 联系人备注. If that caption is absent, FindIndex
            // returns -1 and the label lands in column 0.
            var pos = headrow.Cells.FindIndex(s => s.StringCellValue == "联系人备注");
            if (definelist.Count > 0)
            {
                firstrow.GetCell(pos + 1).SetCellValue("自定义属性");
                if (definelist.Count > 1)
                {
                    // Only two or more custom columns are merged. With 联系人备注 at 10 and LastCellNum
                    // 13, row 0 merges columns 11 to 12.
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, pos + 1, headrow.LastCellNum - 1));
                }

            }
        }

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
        }
        /// <summary>
        /// 打包数据
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Always throws; this template does not produce packet data.
            throw new NotSupportedException();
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
