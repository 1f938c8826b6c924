/*
 * Adds user-defined columns to an uploaded Excel import template, saves the edited workbook under
 * a new path, and extends an in-memory Column list the same way. PacketExcel handles a sheet with
 * two header rows. ExcelCreateCell inserts the header and body user-defined columns, then
 * ProcessData passes the 商品信息 and 数量 column indexes to RedData, then AddMergedRegion rebuilds the
 * merges in row 0. This order matters because each step finds its columns by header text in row 1
 * after the earlier insertions. PacketDetailExcel handles a sheet with one header row and adds
 * only body columns. PackTableColumn inserts matching Column entries after Comment and Remarks.
 */
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;

using Galbenia.Dependency;
using TelriDor;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NPOI.HSSF.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;
using TelriDor.Web.BillPublicService;
using Galbenia;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks
{
    /// <summary>
    /// Resolved by the name in the attribute; the class has no fields, so every method works only
    /// on its parameters.
    /// </summary>
    [IocServiceNamed("PRICE_ALLOT_VCHTYPE_PacketExcel")]
    public class PacketAllotPriceBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {


        #region 打包基本表

        /// <summary>
        /// 调价单有基本表处理
        /// </summary>
        /// <param name="sourceFilePath">源文件路径</param>
        /// <param name="definelist">自定义数据类别集合</param>
        /// <param name="newFilePath">打包后的新路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Code and Msg are set only on failure paths; on success only ResultData is set, to
            // the output path.
            ResultOutput result = new ResultOutput();

            try
            {
                //检验是否存在文件
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }

                //文件类型
                int excelType = GetExcelType(sourceFilePath);

                // The workbook is built from the source stream and edited in memory; the source
                // file is opened read-only, so the changes reach only newFilePath.
                IWorkbook excelWeb = null;
                //打开上传的Excel文件
                using (FileStream file = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    excelWeb = CreateWorkBook(excelType, file);

                    ISheet sheetForCreateCol = null;


                    // Only the first sheet of the workbook is changed.
                    sheetForCreateCol = excelWeb.GetSheetAt(0);

                    if (sheetForCreateCol == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }


                    // Row 0 holds the group headings that get merged, and row 1 holds the captions
                    // that every later lookup matches by exact text.
                    IRow firstRow = sheetForCreateCol.GetRow(0);
                    IRow secondRow = sheetForCreateCol.GetRow(1);


                    //创建Excle财务的基本列
                    ExcelCreateCell(sheetForCreateCol, excelWeb, firstRow, secondRow, definelist);
                    //创建表头以及表体处理列
                    ProcessData(excelWeb, sheetForCreateCol, secondRow);
                    //创建合并
                    AddMergedRegion(sheetForCreateCol, firstRow, secondRow);

                }

                // File.Create truncates, so a longer existing file at newFilePath does not keep
                // its trailing bytes after the workbook.
                using (FileStream fs = File.Create(newFilePath))
                {
                    excelWeb.Write(fs);//向打开的这个xls文件中写入数据
                    fs.Close();
                }
                excelWeb = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception from reading, editing or writing becomes an ERROR result carrying
                // the exception message instead of propagating to the caller.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 创建调价单导入的Excel列
        /// </summary>
        /// <param name="sheet">Excel的工作簿</param>
        /// <param name="firstrow">第一行，一级表头</param>
        /// <param name="secondrow">第二行，二级表头</param>
        /// <param name="definelist">自定义列集合</param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            #region 表头部分
            //获得摘要列
            int createCellpoint = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            // Header fields (DetailPart 0) go right after 摘要 with no caption prefix; if 摘要 is
            // absent, FindIndex gives -1 and the start column becomes 0.
            List<UdColumn> listA = definelist.Where(s => s.DetailPart == 0).ToList();
            AddBillUseDefine(workbook, listA, firstrow, secondrow, createCellpoint + 1, "");
            #endregion

            #region 表体部分
            //获得备注列
            createCellpoint = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // 备注 is looked up only after the header columns are added, so its index already
            // includes their shift; body fields (DetailPart 1) follow it with the 表体 caption
            // prefix.
            var listB = definelist.Where(s => s.DetailPart == 1).ToList();
            AddBillUseDefine(workbook, listB, firstrow, secondrow, createCellpoint + 1, "表体");
            #endregion
        }

        /// <summary>
        /// 表体数据的处理
        /// </summary>
        /// <param name="workbook">表格工作区</param>
        /// <param name="sheet">表格本体</param>
        /// <param name="secondrow">第二行</param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            string[] datalist = { "商品信息", "数量" };
            int markpoind = 0;
            foreach (string variable in datalist)
            {
                // Each lookup gives the column index in row 1, or -1 when the caption is absent,
                // and that value goes to RedData unchanged.
                markpoind = secondrow.Cells.FindIndex(s => s.StringCellValue == variable);
                RedData(workbook, sheet, markpoind);
            }



        }

        /// <summary>
        /// 合并表格
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="firstrow"></param>
        /// <param name="secondrow"></param>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {

            //清除当前sheet中的所有合并的办法
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the indexes of the regions not yet
                // removed valid.
                sheet.RemoveMergedRegion(i);
            }

            //表头合并
            int tableHeadPoind = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");
            // Merges row 0 from column 0 up to the column before the first body column; with
            // 表体出库仓库信息 at index 12, this spans columns 0–11.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, tableHeadPoind - 1));
            // The first cell of the body block gets the 表体信息 heading, which the next merge then
            // spans.
            firstrow.GetCell(tableHeadPoind).SetCellValue("表体信息");
            // LastCellNum is one past the last cell index, so with 30 cells in row 1 the body
            // merge covers columns 12–29.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, tableHeadPoind, secondrow.LastCellNum - 1));


        }

        #endregion




        #region 打包明细表

        /// <summary>
        /// Follows the same open, edit, save and error flow as PacketExcel, but for a sheet whose
        /// captions sit in row 0, and with no highlighting or merge step.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput result = new ResultOutput();

            try
            {
                //检验是否存在文件
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }

                //文件类型
                int excelType = GetExcelType(sourceFilePath);

                IWorkbook excelWeb = null;
                //打开上传的Excel文件
                using (FileStream file = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    excelWeb = CreateWorkBook(excelType, file);

                    ISheet sheetForCreateCol = null;


                    sheetForCreateCol = excelWeb.GetSheetAt(0);

                    if (sheetForCreateCol == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 is the caption row in this layout, so it fills the secondrow role that
                    // ExcelCreateDetailCell expects.
                    IRow secondRow = sheetForCreateCol.GetRow(0);

                    //创建明细表Excle财务的基本列
                    ExcelCreateDetailCell(sheetForCreateCol, excelWeb, secondRow, definelist);

                }

                using (FileStream fs = File.Create(newFilePath))
                {
                    excelWeb.Write(fs);//向打开的这个xls文件中写入数据
                    fs.Close();
                }
                excelWeb = null;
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
            string[] detailsectionlist = new string[] { };
            string[] headsectionlist = new string[] { };

            #region 表体部分
            //获得备注列
            var createCellpoint = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            var listB = definelist.Where(s => s.DetailPart == 1).ToList();
            // No group-heading row exists here, so null is passed in its place; the empty prefix
            // and the final true flag set this call apart from the two-row layout.
            AddBillUseDefine(workbook, listB, null, secondrow, createCellpoint + 1, "", true);
            #endregion
        }

        #endregion

        /// <summary>
        /// Mirrors the sheet changes in a Column list: each user-defined field becomes a Column
        /// inserted after Comment (header) or Remarks (body), in defineList order.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // FiledType values 6 through 12 get the BillDIYFullName_ prefix; every other type gets
            // BillDIY_.
            List<int> billdiyList = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };
            //先判断表头自定义属性，查出所有表头属性
            List<UdColumn> itemBillList = defineList.Where(s => s.DetailPart == 0).ToList();
            //查出所有Comment字段的位置
            int comentColumnPoint = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            //获取同步到表头的自定义
            foreach (var item in itemBillList)
            {
                //将这些数据丢到列表中
                string DataField = "BillDIY_";
                if (billdiyList.Contains(item.FiledType))
                {
                    DataField = "BillDIYFullName_";
                }
                // Example: UserDefineColumnName UD3 with FiledType 7 gives the DataField
                // BillDIYFullName_Ud3. MaxLength takes DataLen only for FiledType 2; otherwise it
                // is 1000.
                Column tableRow = new Column()
                {
                    DataField = DataField + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };

                // Incrementing after each insert keeps the fields in defineList order rather than
                // reversed. If no Comment column exists, Find yields null, IndexOf gives -1 and
                // inserts start at 0.
                tableColumn.Insert(comentColumnPoint, tableRow);
                comentColumnPoint++;
            }


            #region 表体

            //查出表体中所有自定义属性
            itemBillList = defineList.Where(s => s.DetailPart == 1).ToList();

            //查出所有Remarks字段的位置
            comentColumnPoint = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            //获取同步到表体的自定义
            foreach (var item in itemBillList)
            {
                //将这些数据丢到列表中
                string DataField = "BillDIY_";
                if (billdiyList.Contains(item.FiledType))
                {
                    DataField = "BillDIYFullName_";
                }
                // Body fields replace UD with UdS, so UD3 with FiledType 2 becomes BillDIY_UdS3,
                // and the caption is prefixed with 表体 to match the sheet's body columns.
                Column tableRow = new Column()
                {
                    DataField = DataField + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                // Remarks is located after the header inserts, so its index already includes them.
                tableColumn.Insert(comentColumnPoint, tableRow);
                comentColumnPoint++;
            }
            #endregion
        }
    }
}
