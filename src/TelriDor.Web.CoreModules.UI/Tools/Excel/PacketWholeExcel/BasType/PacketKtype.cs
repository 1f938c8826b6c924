/*
 * Copies an Excel template to a new file after adding user-defined property columns and a shared
 * heading above them. PacketBaseExcel checks the file and its format, opens the workbook and takes
 * its first sheet. It passes the sheet's first two rows to ExcelCreateDetailCell, which calls the
 * inherited AddBaseUseDefine, and then to AddMergedDetailRegion, which labels and merges the
 * heading after the cell reading "备注". The helpers must run in that order because the merge width
 * is read from row 1 afterwards. The source is opened read-only, and all edits are written to
 * newFilePath.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.UserDefine;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BasType
{
    [IocServiceNamed("Ktype_PacketExcel")]
    public class PacketKtype : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// On success ResultData holds newFilePath. On any failure Code is "ERROR" and Msg holds
        /// the reason, so callers check Code instead of catching exceptions.
        /// </summary>
        public ResultInfo PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
        {
            //返回实体
            ResultOutput result = new ResultOutput();
            try
            {
                //路径错误，返回错误
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                //返现excel版本
                int excelType = GetExcelType(sourceFilePath);

                // An excelType of 0 is rejected before any stream is opened, and Msg names .xls
                // and .xlsx as the accepted formats.
                if (excelType == 0)
                {
                    result.Code = "ERROR";
                    result.Msg = "不支持的文件格式（仅支持.xls和.xlsx）";
                    return result;
                }
                //声明貌似表
                IWorkbook workbook = null;

                // OpenOrCreate cannot create a file here, because existence was checked above.
                // FileShare.ReadWrite lets the file be read while another handle keeps it open.
                using (FileStream readerStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    //获取
                    workbook = CreateWorkBook(excelType, readerStream);
                    //工作薄，获取第一个
                    ISheet sheet = null;
                    // Only the first sheet is edited; any other sheets are written out as they
                    // were loaded.
                    sheet = workbook.GetSheetAt(0);
                    //不存在报错
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    //第一行
                    IRow headrow = sheet.GetRow(0);
                    // The arguments are swapped: firstrow (sheet row 1) fills the helpers' headrow
                    // parameter and headrow (row 0) fills their firstrow parameter.
                    IRow firstrow = sheet.GetRow(1);
                    //插入数据
                    ExcelCreateDetailCell(sheet, workbook, firstrow, headrow, definelist);
                    // Must follow ExcelCreateDetailCell, so that the merge end is taken from row 1
                    // as AddBaseUseDefine left it.
                    AddMergedDetailRegion(sheet, firstrow, headrow, definelist);
                }

                //写入文件
                using (FileStream fileStream = System.IO.File.Create(newFilePath))
                {
                    // Writes the whole in-memory workbook; File.Create replaces any existing file
                    // at newFilePath.
                    workbook.Write(fileStream);
                    fileStream.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the helpers also end here, so Msg carries their text.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;

            }
        }
        /// <summary>
        /// 添加自定义属性列
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            //创建的列个数
            int count = headrow.Cells.Count();

            // count is the number of cells that physically exist in sheet row 1; cells that were
            // never created are not counted.
            AddBaseUseDefine(workbook, definelist, headrow, firstrow, count);
        }
        /// <summary>
        /// 合并表头
        /// </summary>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, IList<UserDefineColumnDto> definelist)
        {
            //找到要制定合并区域的名称列的位置
            int startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");

            // startindex is the position of the first cell reading "备注" in row 1's list of
            // existing cells. FindIndex gives -1 when no cell matches, which makes startindex + 1
            // equal to 0.
            if (definelist.Count > 0)
            {
                // The label goes into sheet row 0, one column after the marker. With two or more
                // entries, row 0 is merged from that column to row 1's LastCellNum - 1. For
                // example, a marker at 5 and a LastCellNum of 9 merge columns 6 to 8. A single
                // entry leaves one unmerged cell.
                firstrow.GetCell(startindex + 1).SetCellValue("自定义属性");
                //单独一行，则第二行
                if (definelist.Count > 1)
                {
                    //表头列标题合并
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, startindex + 1, headrow.LastCellNum - 1));
                }
            }
        }

        /// <summary>
        /// The body is empty, so a call changes nothing.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {

        }
        /// <summary>
        /// 打包数据
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Every call throws; PacketBaseExcel is the working entry point of this class.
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
