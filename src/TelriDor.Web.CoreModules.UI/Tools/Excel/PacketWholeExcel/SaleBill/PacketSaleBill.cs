/*
 * Builds an import template for the sale (delivery) bill from a template workbook. On a two-row
 * header it adds user-defined head and detail columns after fixed captions, marks three columns in
 * red, and regroups the first row into four merged titled ranges, ending with a fee group. The
 * edited workbook is written to a new path, and the outcome is reported in a ResultOutput instead
 * of as an exception. PacketDetailExcel covers a one-row caption sheet with only detail columns,
 * and PackTableColumn produces column metadata placed and named to match the spreadsheet columns.
 */
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.BillPublicService.UserDefine;
using Galbenia.Dependency;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SaleBill
{
    /// <summary>
    /// 封装多表带导入表头的Excel销售发货单
    /// </summary>
    [IocServiceNamed("SALE_VCHTYPE_PacketExcel")]
    public class PacketSaleBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 组装销售发货单模板
        /// </summary>
        /// <param name="sourceFilePath">模板地址</param>
        /// <param name="definelist">自定义项</param>
        /// <returns>ResultOutput 返回值是文件地址</returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput ro = new ResultOutput();
            try
            {
                // Returns an ERROR result with no ResultData when the template path does not
                // exist.
                if (!File.Exists(sourceFilePath))
                {
                    ro.Code = "ERROR";
                    ro.Msg = "文件不存在";
                    return ro;
                }

                int type = GetExcelType(sourceFilePath);

                IWorkbook ireader = null;

                // The template stream is read-only and is closed once the workbook is in memory,
                // so the write below goes only to newFilePath.
                using (FileStream fileReader = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    ireader = CreateWorkBook(type, fileReader);

                    ISheet sheet = null;
                    sheet = ireader.GetSheetAt(0);

                    if (sheet == null)
                    {
                        ro.Code = "ERROR";
                        ro.Msg = "Excel中的工作薄不存在";
                        return ro;
                    }

                    //行
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);

                    // These three steps run in this order so that red marking and merging find
                    // captions in the row after the user-defined columns have been placed.
                    ExcelCreateCell(sheet, ireader, firstrow, secondrow, definelist);
                    ProcessData(ireader, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);

                }

                // Creating the output file replaces any file already at that path, and the path is
                // returned as ResultData.
                using (FileStream file = System.IO.File.Create(newFilePath))
                {
                    ireader.Write(file);
                    file.Close();
                }
                ireader = null;

                ro.ResultData = newFilePath;
                return ro;
            }
            catch (Exception ex)
            {
                ro.Code = "ERROR";
                ro.Msg = ex.Message;
                return ro;
            }
        }

        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            // If 摘要 sits at index 6, head user-defined columns begin at 7. If it is missing, the
            // -1 from FindIndex makes the start 0.
            int startcellinex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");//获取指定单元格的开始位置

            // 表头
            List<UdColumn> headDefinelist = definelist.Where(s => s.DetailPart == DetailPart.Head).ToList();
            AddBillUseDefine(workbook, headDefinelist, firstrow, secondrow, startcellinex + 1, "", false);

            // Searched again after the head columns are added, so the 备注 index is current. The 表体
            // prefix marks detail captions, matching PackTableColumn.
            startcellinex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");//获取指定单元格的开始位置
            // 表体
            List<UdColumn> footerDefinelist = definelist.Where(s => s.DetailPart == DetailPart.Detal).ToList();
            AddBillUseDefine(workbook, footerDefinelist, firstrow, secondrow, startcellinex + 1, "表体", false);
        }

        /// <summary>
        /// 第二行标红
        /// </summary>
        /// <param name="sheet"></param>
        /// /// <param name="workbook"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            string[] redColumn = new string[] { "商品信息", "数量", "单价" };
            int startcellinex = 0;
            // Each required caption is located in row 1 and its index handed to RedData.
            foreach (var item in redColumn)
            {
                startcellinex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);//获取指定单元格的开始位置
                RedData(workbook, sheet, startcellinex);
            }
        }

        /// <summary>
        /// 行合并
        /// </summary>
        /// <param name="sheet"></param>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {

            //清楚所有合并行
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            //list合并位置
            int bodyindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");//获取指定单元格的开始位置
            int totalmentindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");//获取指定单元格的开始位置
            int feeindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "费用支付方式");//获取指定单元格的开始位置

            // Four ranges are built: [0, body-1], [body, total-1], [total, fee-1] and [fee,
            // LastCellNum-1]. For example, body 8, total 20, fee 26 and LastCellNum 31 give 0–7,
            // 8–19, 20–25 and 26–30.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, bodyindex - 1));
            // Each title is written into the leftmost cell of its range, which is the cell shown
            // once the range is merged.
            firstrow.GetCell(bodyindex).SetCellValue("表体信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, bodyindex, totalmentindex - 1));
            firstrow.GetCell(totalmentindex).SetCellValue("表尾结算信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, totalmentindex, feeindex - 1));
            // The fee group runs from the 费用支付方式 column to the last cell of row 1.
            firstrow.GetCell(feeindex).SetCellValue("表尾费用信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, feeindex, secondrow.LastCellNum - 1));
        }

        #region  分步

        /// <summary>
        /// One-row variant: the only caption row is row 0, and only detail definitions are
        /// inserted, with no red marking and no merging.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput ro = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    ro.Code = "ERROR";
                    ro.Msg = "文件不存在";
                    return ro;
                }

                int type = GetExcelType(sourceFilePath);

                IWorkbook ireader = null;

                using (FileStream fileReader = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    ireader = CreateWorkBook(type, fileReader);

                    ISheet sheet = null;
                    sheet = ireader.GetSheetAt(0);

                    if (sheet == null)
                    {
                        ro.Code = "ERROR";
                        ro.Msg = "Excel中的工作薄不存在";
                        return ro;
                    }

                    //行
                    IRow secondrow = sheet.GetRow(0);
                    ExcelCreateDetailCell(sheet, ireader, secondrow, definelist);
                }

                using (FileStream file = System.IO.File.Create(newFilePath))
                {
                    ireader.Write(file);
                    file.Close();
                }
                ireader = null;

                ro.ResultData = newFilePath;
                return ro;
            }
            catch (Exception ex)
            {
                ro.Code = "ERROR";
                ro.Msg = ex.Message;

                return ro;
            }
        }

        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            string[] definemat = new string[] { };
            string[] definepro = new string[] { };

            int startcellinex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");//获取指定单元格的开始位置

            // 表体
            List<UdColumn> footerDefinelist = definelist.Where(s => s.DetailPart == DetailPart.Detal).ToList();
            // Unlike the two-row call, this one passes no first row, no caption prefix and a true
            // flag.
            AddBillUseDefine(workbook, footerDefinelist, null, secondrow, startcellinex + 1, "", true);
        }

        #endregion

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // FiledType codes 6–12 choose the BillDIYFullName_ field prefix.
            List<int> charType = new List<int> { 6, 7, 8, 9, 10, 11, 12 };

            List<UdColumn> headDefinelist = defineList.Where(s => s.DetailPart == DetailPart.Head).ToList();
            // Head fields follow Comment. If Comment is not found, IndexOf on the null from Find
            // gives -1, so they go to the front.
            int sourceInx = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (var define in headDefinelist)
            {
                string filedname = "BillDIY_";//列名表头或者表体字段

                if (charType.Contains(define.FiledType))
                {
                    // 长字符类型
                    filedname = "BillDIYFullName_";
                }

                // An example head field: UD5 with FiledType 2 and DataLen 50 gives DataField
                // BillDIY_Ud5 and MaxLength 50. Any other FiledType gets MaxLength 1000.
                Column column = new Column()
                {
                    DataField = filedname + define.UserDefineColumnName.Replace("UD","Ud"),
                    Caption = define.DisplayName,
                    IsUserDefine = true,
                    MaxLength = define.FiledType == 2 ? define.DataLen : 1000
                    ,
                    DetailPart = define.DetailPart,
                    DataType = GetDataTypeByDataTypeID(define.DataTypeID)
                };

                tableColumn.Insert(sourceInx, column);
                // Moving the insertion point forward keeps the fields in definition-list order.
                sourceInx++;
            }

            // 表体
            List<UdColumn> footerDefinelist = defineList.Where(s => s.DetailPart == DetailPart.Detal).ToList();
            // Remarks is found after the head fields are inserted, so its index already includes
            // them.
            sourceInx = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var define in footerDefinelist)
            {
                string filedname = "BillDIY_";//列名表头或者表体字段

                if (charType.Contains(define.FiledType))
                {
                    // 长字符类型
                    filedname = "BillDIYFullName_";
                }

                // Replace changes every UD to UdS, so UD5 becomes BillDIY_UdS5, kept apart from
                // the head field BillDIY_Ud5, and the caption gets the 表体 prefix.
                Column column = new Column()
                {
                    DataField = filedname + define.UserDefineColumnName.Replace("UD","UdS"),
                    Caption = "表体" + define.DisplayName,
                    IsUserDefine = true,
                    MaxLength = define.FiledType == 2 ? define.DataLen : 1000
                    ,
                    DetailPart = define.DetailPart,
                    DataType = GetDataTypeByDataTypeID(define.DataTypeID)
                };

                tableColumn.Insert(sourceInx, column);
                sourceInx++;
            }
        }
    }
}
