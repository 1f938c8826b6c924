/*
 * Adds the bill's user-defined columns to a price-change Excel template for detail export.
 * PacketDetailExcel opens the source workbook and passes row 0 of its first sheet to
 * ExcelCreateDetailCell, which inserts the DetailPart 1 definitions after the 备注 header; the
 * workbook is then written to newFilePath. Every failure comes back as a ResultOutput with Code
 * "ERROR" rather than as an exception. Whole-bill packing throws, and column packing adds nothing.
 */
using TelriDor;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using TelriDor.Web.BillPublicService.UserDefine;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Expense
{
    /// <summary>
    /// 价格变动单Excel
    /// </summary>
    [IocServiceNamedAttribute("CHANGE_PRICE_VCHTYPE_PacketExcel")]
    public class PacketAdPriceBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // A missing file, a missing sheet or any thrown exception yields Code "ERROR" with a
            // message; on success only ResultData is set, to newFilePath.
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                int type = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fs = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(type, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // In detail templates the header labels sit in row 0, not in row 1 as in the
                    // whole-bill templates.
                    IRow secondrow = sheet.GetRow(0);

                    ExcelCreateDetailCell(sheet, workbook, secondrow, definelist);
                }
                // File.Create truncates any file already at newFilePath before the workbook is
                // written.
                using (FileStream writefs = File.Create(newFilePath))//获取文件路径
                {
                    workbook.Write(writefs, false); //向打开的这个Excel文件中写入表单并保存。//NOPI操作完Excel对象如果没有写入流的话会自动清除掉预操作，也就是写了个寂寞。
                    writefs.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }

        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            #region 列
            string[] detailStrArray = new string[] { };
            string[] otherpartStrArray = new string[] { };
         
            int index = 0;
            // Example: 备注 at column 7 gives index 8, so the new columns start right after it; if
            // 备注 is absent, FindIndex gives -1 and index becomes 0.
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注") + 1;
            var otherpartUserDefine = definelist.Where(s => s.DetailPart == 1).ToList();
                ExcelHelper. AddBillUseDefine(workbook, otherpartUserDefine, null, secondrow, index, "", true);
            #endregion

        }


        /// <summary>
        /// Leaves tableColumn unchanged, so no user-defined columns are added to the column model
        /// for this bill type.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
        }
        /// <summary>
        /// 打包数据
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // For this bill type only PacketDetailExcel produces a file; whole-bill packing always
            // throws.
            throw new NotSupportedException();
        }
    }
}
