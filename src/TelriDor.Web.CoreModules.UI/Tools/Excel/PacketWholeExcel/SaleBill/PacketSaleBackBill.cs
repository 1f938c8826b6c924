/*
 * Builds an import template for the sale-return bill by copying a template workbook, adding
 * user-defined columns after fixed captions, marking three columns in red and rebuilding the
 * merged group titles on the first row, then saving the result to a new path. PacketExcel handles
 * templates with two header rows by calling ExcelCreateCell, ProcessData and AddMergedRegion in
 * that order on the first sheet. PacketDetailExcel handles a sheet with one caption row and adds
 * only detail columns. PackTableColumn builds the matching column metadata, naming each
 * user-defined field so that it sits in the same place as its spreadsheet column. Every column is
 * found by its caption text, not by a fixed index.
 */
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.BillPublicService.UserDefine;
using Galbenia.Dependency;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Linq;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SaleBill
{
    /// <summary>
    /// 封装多表带导入表头的Excel销售退货单
    /// </summary>
    [IocServiceNamed("SALEBACK_VCHTYPE_PacketExcel")]
    public class PacketSaleBackBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {

        /// <summary>
        /// 组装销售退货单模板
        /// </summary>
        /// <param name="sourceFilePath">模板地址</param>
        /// <param name="definelist">自定义项</param>
        /// <returns>ResultOutput 返回值是文件地址</returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput ro = new ResultOutput();
            try
            {
                // A missing source file returns an ERROR result instead of throwing, and
                // ResultData is left unset.
                if (!File.Exists(sourceFilePath))
                {
                    ro.Code = "ERROR";
                    ro.Msg = "文件不存在";
                    return ro;
                }

                int type = GetExcelType(sourceFilePath);

                IWorkbook ireader = null;

                // The source is opened read-only and loaded fully into the workbook object. The
                // stream closes at the end of this block, and the edited workbook is later written
                // to a separate file, so the template is not changed.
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

                    // The order matters: user-defined columns are added first, and ProcessData and
                    // AddMergedRegion then look up captions in the row as AddBillUseDefine left
                    // it.
                    ExcelCreateCell(sheet, ireader, firstrow, secondrow, definelist);
                    ProcessData(ireader, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);

                }

                // File.Create overwrites any existing file at newFilePath. That path is returned
                // in ResultData on success.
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
            // Head columns start just after the 摘要 caption. For example, 摘要 at index 4 puts the
            // first head column at index 5. If the caption is absent, FindIndex returns -1, so the
            // start is 0.
            int startcellinex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");//获取指定单元格的开始位置

            // 表头
            List<UdColumn> headDefinelist = definelist.Where(s => s.DetailPart == DetailPart.Head).ToList();
            AddBillUseDefine(workbook, headDefinelist, firstrow, secondrow, startcellinex + 1, "", false);

            // 备注 is looked up only after the head columns are added, so its index reflects the row
            // at that point. Detail columns get the 表体 prefix, which matches the captions
            // PackTableColumn gives detail fields.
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
            // Each caption is looked up on its own in row 1, and its column index is passed to
            // RedData.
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
            int bodyindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体入库仓库信息");//获取指定单元格的开始位置
            int totalmentindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");//获取指定单元格的开始位置

            // Three ranges are built on row 0: [0, body-1], [body, total-1] and [total,
            // LastCellNum-1]. LastCellNum is one past the last cell, so body 10, total 25 and
            // LastCellNum 30 give columns 0–9, 10–24 and 25–29.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, bodyindex - 1));
            // The group title goes in the first cell of each new range, which is the cell a merged
            // area displays.
            firstrow.GetCell(bodyindex).SetCellValue("表体信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, bodyindex, totalmentindex - 1));
            firstrow.GetCell(totalmentindex).SetCellValue("表尾结算信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, totalmentindex, secondrow.LastCellNum - 1));
        }

        #region  分步

        /// <summary>
        /// Template variant with a single caption row: only detail user-defined columns are added,
        /// with no red marking and no merging.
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
            // Passes a null first row, an empty caption prefix and a true flag, unlike the two-row
            // call in ExcelCreateCell.
            AddBillUseDefine(workbook, footerDefinelist, null, secondrow, startcellinex + 1, "", true);
        }

        #endregion

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // Definitions whose FiledType is 6 through 12 get the BillDIYFullName_ prefix; all
            // others get BillDIY_.
            List<int> charType = new List<int> { 6, 7, 8, 9, 10, 11, 12 };

            List<UdColumn> headDefinelist = defineList.Where(s => s.DetailPart == DetailPart.Head).ToList();
            // Head fields go right after the Comment field. If Comment is absent, Find returns
            // null, IndexOf gives -1, and insertion starts at 0.
            int sourceInx = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (var define in headDefinelist)
            {
                string filedname = "BillDIY_";//列名表头或者表体字段

                if (charType.Contains(define.FiledType))
                {
                    // 长字符类型
                    filedname = "BillDIYFullName_";
                }

                // For example, UD3 becomes BillDIY_Ud3, or BillDIYFullName_Ud3 for a FiledType in
                // the list. MaxLength takes DataLen only when FiledType is 2; otherwise it is
                // 1000.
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
                // Advancing the index keeps the inserted fields in the same order as the
                // definition list.
                sourceInx++;
            }

            // 表体
            List<UdColumn> footerDefinelist = defineList.Where(s => s.DetailPart == DetailPart.Detal).ToList();
            // The Remarks position is found again after the head insertions, since those may have
            // moved it.
            sourceInx = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (var define in footerDefinelist)
            {
                string filedname = "BillDIY_";//列名表头或者表体字段

                if (charType.Contains(define.FiledType))
                {
                    // 长字符类型
                    filedname = "BillDIYFullName_";
                }

                // Detail names use UdS, so UD3 becomes BillDIY_UdS3 and cannot clash with the head
                // field Ud3. The 表体 caption prefix matches the spreadsheet captions.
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
