/*
 * Rewrites the first sheet of an Excel bill file for two bill types, expense bills and
 * price-inquiry bills: it inserts user-defined columns, passes chosen columns to RedData and
 * rebuilds the caption merges in the top row. Each class is registered under its own IoC name, and
 * its PacketExcel reads row 0 (group captions) and row 1 (field captions). It then inserts
 * columns, runs RedData and rebuilds merges in that order, because the later steps find columns by
 * caption text after the inserts have moved them. The changed workbook goes to a new file whose
 * path is returned in a ResultOutput. PackTableColumn adds the same user-defined fields to a
 * Column list, and the price-inquiry class also has a detail path that works on a single caption
 * row.
 */
using TelriDor;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.UI.Tools;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.FrameWorks;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Expense
{
    /// <summary>
    /// Expense-bill handler, resolved by the IoC name below as a transient service, so each
    /// resolution gets a new instance.
    /// </summary>
    [Galbenia.Dependency.IocServiceNamed("EXPENSE_VCHTYPE_PacketExcel")]
    public class PacketExpenseBill : ExcelHelper, IPacketAppManger, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Produces a copy of the expense template at newFilePath with user-defined columns and
        /// rebuilt merges. Any exception inside the try, including a null row or a missing caption
        /// that makes a later cell lookup fail, comes back as Code "ERROR" with the exception
        /// message instead of propagating.
        /// </summary>
        public TelriDor.ResultOutput PacketExcel(string sourceFilePath, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            TelriDor.ResultOutput resultOutput = new TelriDor.ResultOutput();

            try
            {
                // Checked before opening because the open below uses OpenOrCreate, which would
                // otherwise create an empty file at the source path.
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    resultOutput.Code = "ERROR";
                    resultOutput.Msg = "文件不存在";

                    return resultOutput;
                }

                int excelType = GetExcelType(sourceFilePath);
                NPOI.SS.UserModel.IWorkbook workbook = default;
                // FileShare.ReadWrite lets the open succeed while another process still holds the
                // source file open for writing.
                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);

                    NPOI.SS.UserModel.ISheet sheet = default;

                    sheet = workbook.GetSheetAt(0);
                    // An early return here leaves the using block, so the source stream is still
                    // disposed.
                    if (sheet == null)
                    {
                        resultOutput.Code = "ERROR";
                        resultOutput.Msg = "Excel中的工作薄不存在";

                        return resultOutput;
                    }

                    // Row 0 carries the merged group captions and row 1 the field captions; all
                    // column lookups below search row 1 by exact caption text.
                    NPOI.SS.UserModel.IRow firstrow = sheet.GetRow(0);
                    NPOI.SS.UserModel.IRow secondrow = sheet.GetRow(1);

                    // The order of these three calls matters: ProcessData and AddMergedRegion look
                    // up captions by position after ExcelCreateCell has shifted them, and the
                    // merge bounds must include the inserted columns.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);

                    ProcessData(workbook, sheet, secondrow);

                    // 增加合并单元格
                    AddMergedRegion(sheet, firstrow, secondrow);
                }

                // File.Create overwrites any existing file at newFilePath, and the workbook is
                // written only after the source stream has been closed.
                using (System.IO.FileStream sw = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(sw, false);
                    sw.Close();
                }

                workbook = null;

                // The success path sets only ResultData; Code and Msg keep whatever values
                // ResultOutput starts with.
                resultOutput.ResultData = newFilePath;
                return resultOutput;
            }
            catch(System.Exception ex)
            {
                // Error text is the raw exception message, so callers see NPOI or IO wording
                // rather than the fixed messages used above.
                resultOutput.Code = "ERROR";
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }

        }

        /// <summary>
        /// Inserts header-level fields (DetailPart 0) just after the "摘要" caption and body-level
        /// fields (DetailPart 1) just after "备注", with the body captions prefixed by "表体". If a
        /// caption is missing, FindIndex gives -1 and the insert position becomes 0.
        /// </summary>
        public static void ExcelCreateCell(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IWorkbook workbook, NPOI.SS.UserModel.IRow firstrow, NPOI.SS.UserModel.IRow secondrow, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist)
        {
            // 表头
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> user = definelist.Where(s => s.DetailPart == 0).ToList();
            ExcelHelper.AddBillUseDefine(workbook, user, firstrow, secondrow, index + 1, "", false);

            // 表尾
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            // The "备注" lookup runs after the header insert, so it finds the caption at its shifted
            // position; computing both indexes first would put the body fields in the wrong place.
            user = definelist.Where(s => s.DetailPart == 1).ToList();
            ExcelHelper.AddBillUseDefine(workbook, user, firstrow, secondrow, index + 1, "表体", false);
        }

        /// <summary>
        /// Each keyword is looked up in the field-caption row, and its column index is passed to
        /// ExcelHelper.RedData. The expense bill uses the expense-item and original-currency-amount
        /// columns.
        /// </summary>
        public static void ProcessData(NPOI.SS.UserModel.IWorkbook workbook, NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IRow secondrow)
        {
            string[] keywords = { "费用项目信息", "原币金额" };

            int columnIndex = 0;
            foreach (string item in keywords)
            {
                // A missing caption gives -1, which is passed to RedData unchanged.
                columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                ExcelHelper.RedData(workbook, sheet, columnIndex);
            }
        }

        /// <summary>
        /// Rebuilds the row 0 caption merges so that they match the column layout after the
        /// inserts.
        /// </summary>
        public static void AddMergedRegion(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IRow firstrow, NPOI.SS.UserModel.IRow secondrow)
        {
            // 先删除原有的合并
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Regions are removed from the highest index down, so each removal leaves the
                // indexes of the regions still to be removed unchanged.
                sheet.RemoveMergedRegion(i);
            }

            // 表头
            int expenseIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "费用项目信息");
            // Three ranges are built. Example: with "费用项目信息" at 5, "付款账户信息" at 12 and LastCellNum
            // 20, row 0 gets merges 0–4, 5–11 and 12–19.
            int Index = secondrow.Cells.FindIndex(s => s.StringCellValue == "付款账户信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, expenseIndex - 1));
            // The label goes into the first cell of the new middle range, since a merged region
            // displays the value of its top-left cell.
            firstrow.GetCell(expenseIndex).SetCellValue("表体信息");

            // 表尾
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, expenseIndex, Index - 1));
            firstrow.GetCell(Index).SetCellValue("表尾结算信息");
            // LastCellNum is one past the last used column, so subtracting 1 makes the final merge
            // end on the last caption.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, Index, secondrow.LastCellNum - 1));

        }

        /// <summary>
        /// 封装表格所需要的列数
        /// </summary>
        public void PackTableColumn(System.Collections.Generic.List<Column> tableColumn, int exceType, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> defineList)
        {
            // 表头自定义值DIY字段是否是NVARCHAR类型
            System.Collections.Generic.List<int> NVARCHARList = new System.Collections.Generic.List<int>() { 6, 7, 8, 9, 10, 11, 12 };

            // 表头
            var headerDefine = defineList.Where(s => s.DetailPart == 0).ToList();
            // Header fields go directly after the "Comment" column, and headerIndex is advanced
            // after each insert so the fields keep their order from defineList. Example: Comment
            // at 4 puts the fields at 5, 6, 7 and so on.
            int headerIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn column in headerDefine)
            {
                string columnType = "BillDIY_";

                // FiledType values 6 to 12 use the "BillDIYFullName_" prefix and all other values
                // use "BillDIY_".
                if (NVARCHARList.Contains(column.FiledType))
                {
                    columnType = "BillDIYFullName_";
                }
                // Example: UserDefineColumnName "UD3" with FiledType 7 becomes
                // "BillDIYFullName_Ud3". MaxLength is DataLen only when FiledType is 2 and 1000
                // otherwise.
                Column tableIndex = new Column()
                {
                    DataField = columnType + column.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = column.DisplayName,
                    IsUserDefine = true,
                    MaxLength = column.FiledType == 2 ? column.DataLen : 1000,
                    DetailPart = column.DetailPart,
                    DataType = GetDataTypeByDataTypeID(column.DataTypeID)

                };

                tableColumn.Insert(headerIndex, tableIndex);
                headerIndex += 1;
            }

            // 表尾
            var DetailDefine = defineList.Where(s => s.DetailPart == 1).ToList();
            // The body fields are found by DataField name, so the header inserts above do not
            // affect where "Remarks" is found.
            headerIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn column in DetailDefine)
            {
                string columnType = "BillDIY_";

                if (NVARCHARList.Contains(column.FiledType))
                {
                    columnType = "BillDIYFullName_";
                }

                // Body fields differ from header fields only by the "UdS" replacement and the "表体"
                // caption prefix. For example, "UD3" becomes "BillDIY_UdS3" when FiledType is
                // outside 6 to 12.
                Column tableIndex = new Column()
                {
                    DataField = columnType + column.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + column.DisplayName,
                    IsUserDefine = true,
                    MaxLength = column.FiledType == 2 ? column.DataLen : 1000,    
                    DetailPart = column.DetailPart,
                    DataType = GetDataTypeByDataTypeID(column.DataTypeID)
                };

                tableColumn.Insert(headerIndex, tableIndex);
                headerIndex += 1;
            }
        }

        /// <summary>
        /// 导出明细
        /// </summary>
        public TelriDor.ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            // The expense bill has no detail path, and a call here throws NotSupportedException
            // instead of returning an ERROR result.
            throw new NotSupportedException();
        }
    }
}

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BuyBill
{
    /// <summary>
    /// Price-inquiry handler. Its PacketExcel, ExcelCreateCell and PackTableColumn follow the same
    /// steps as the expense bill, and only the keyword columns and merge captions differ.
    /// </summary>
    [Galbenia.Dependency.IocServiceNamed("PRICEQUERY_VCHTYPE_PacketExcel")]
    public class PacketAskPriceBill : ExcelHelper, IPacketAppManger, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Same flow as the expense handler: file check, sheet 0, then column insert, RedData and
        /// merge rebuild in that order, and finally a write to newFilePath.
        /// </summary>
        public TelriDor.ResultOutput PacketExcel(string sourceFilePath, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            TelriDor.ResultOutput resultOutput = new TelriDor.ResultOutput();

            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    resultOutput.Code = "ERROR";
                    resultOutput.Msg = "文件不存在";

                    return resultOutput;
                }

                int excelType = GetExcelType(sourceFilePath);
                NPOI.SS.UserModel.IWorkbook workbook = default;
                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);

                    NPOI.SS.UserModel.ISheet sheet = default;

                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        resultOutput.Code = "ERROR";
                        resultOutput.Msg = "Excel中的工作薄不存在";

                        return resultOutput;
                    }

                    NPOI.SS.UserModel.IRow firstrow = sheet.GetRow(0);
                    NPOI.SS.UserModel.IRow secondrow = sheet.GetRow(1);

                    // The caption row is searched again after each insert, so this call must come
                    // before ProcessData and AddMergedRegion.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);

                    ProcessData(workbook, sheet, secondrow);

                    // 增加合并单元格
                    AddMergedRegion(sheet, firstrow, secondrow);
                }

                using (System.IO.FileStream sw = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(sw, false);
                    sw.Close();
                }

                workbook = null;

                resultOutput.ResultData = newFilePath;
                return resultOutput;
            }
            catch(System.Exception ex)
            {
                resultOutput.Code = "ERROR";
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }

        }

        public static void ExcelCreateCell(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IWorkbook workbook, NPOI.SS.UserModel.IRow firstrow, NPOI.SS.UserModel.IRow secondrow, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist)
        {
            // 表头
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> user = definelist.Where(s => s.DetailPart == 0).ToList();
            ExcelHelper.AddBillUseDefine(workbook, user, firstrow, secondrow, index + 1, "", false);

            // 表尾
            index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            user = definelist.Where(s => s.DetailPart == 1).ToList();
            ExcelHelper.AddBillUseDefine(workbook, user, firstrow, secondrow, index + 1, "表体", false);
        }

        public static void ProcessData(NPOI.SS.UserModel.IWorkbook workbook, NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IRow secondrow)
        {
            // For price inquiries the goods-information, minimum-quantity and unit-price columns
            // are passed to RedData.
            string[] keywords = { "商品信息", "数量下限", "单价" };

            int columnIndex = 0;
            foreach (string item in keywords)
            {
                columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                ExcelHelper.RedData(workbook, sheet, columnIndex);
            }
        }

        /// <summary>
        /// Only two merges are built here. The columns from "抹零金额" to the end of row 0 are left
        /// unmerged, and no caption is written for that group.
        /// </summary>
        public static void AddMergedRegion(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IRow firstrow, NPOI.SS.UserModel.IRow secondrow)
        {
            // 先删除原有的合并
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            // 表头
            int goodsindex = secondrow.Cells.FindIndex(s => s.StringCellValue == "商品信息");
            // Example: with "商品信息" at 6 and "抹零金额" at 15, row 0 gets merges 0–5 and 6–14, and the
            // cell at 6 is labelled "表体信息".
            int Index = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, goodsindex - 1));
            firstrow.GetCell(goodsindex).SetCellValue("表体信息");

            // 表尾
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, goodsindex, Index - 1));

        }

        /// <summary>
        /// Detail variant: adds only body-level fields, and here row 0 is the caption row.
        /// IsMaterial and IsProcedure are accepted but not used, and no merges are rebuilt on this
        /// path.
        /// </summary>
        public TelriDor.ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            TelriDor.ResultOutput resultOutput = new TelriDor.ResultOutput();

            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    resultOutput.Code = "ERROR";
                    resultOutput.Msg = "文件不存在";

                    return resultOutput;
                }

                int excelType = GetExcelType(sourceFilePath);
                NPOI.SS.UserModel.IWorkbook workbook = default;
                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);

                    NPOI.SS.UserModel.ISheet sheet = default;

                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        resultOutput.Code = "ERROR";
                        resultOutput.Msg = "Excel中的工作薄不存在";

                        return resultOutput;
                    }

                    // Detail sheets have a single caption row, so row 0 is passed where the other
                    // helper expects the second row.
                    NPOI.SS.UserModel.IRow headerrow = sheet.GetRow(0);

                    // Errors follow the same rule as PacketExcel: any exception comes back as an
                    // ERROR result with the exception message.
                    ExcelCreateDetailCell(sheet, workbook, headerrow, definelist);
                }

                using (System.IO.FileStream sw = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(sw, false);
                    sw.Close();
                }

                workbook = null;

                resultOutput.ResultData = newFilePath;
                return resultOutput;
            }
            catch(System.Exception ex)
            {
                resultOutput.Code = "ERROR";
                resultOutput.Msg = ex.Message;
                return resultOutput;
            }
        }

        /// <summary>
        /// Inserts the DetailPart 1 fields after "备注" with no caption prefix. It passes null for
        /// the group row, which the true flag presumably tells AddBillUseDefine to handle.
        /// </summary>
        public static void ExcelCreateDetailCell(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IWorkbook workbook, NPOI.SS.UserModel.IRow secondrow, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist)
        {
            int index = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> user = definelist.Where(s => s.DetailPart == 1).ToList();
            ExcelHelper.AddBillUseDefine(workbook, user, null, secondrow, index + 1, "", true);
        }

        /// <summary>
        /// Builds the row 0 merges for a detail sheet. headrow is searched for captions, while the
        /// group labels are written into firstrow, so both rows must exist.
        /// </summary>
        public static void AddMergedDetailRegion(NPOI.SS.UserModel.ISheet sheet, NPOI.SS.UserModel.IRow headrow, NPOI.SS.UserModel.IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            // 先删除原有的合并
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            // The procedure group only counts when the process function is enabled in
            // UserConfigSetting.
            IsProcedure = IsProcedure && TelriDor.Web.Config.UserConfigSetting.allowprocessfunction;

            // Both flags are plain bools, so the non-short-circuit & gives the same result as &&.
            // The four branches cover every combination of the two flags after the config gate.
            if ((IsMaterial & IsProcedure))
            {
                int Material = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, Material - 1));
                firstrow.GetCell(Material).SetCellValue("物料");
                int Procedure = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, Material, Procedure - 1));
                firstrow.GetCell(Procedure).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, Procedure, headrow.LastCellNum - 1));
            }
            else if (IsMaterial && !IsProcedure)
            {
                int Material = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                // When the process function is disabled, the material group starts at "物料信息"
                // instead of the combined material-and-procedure caption.
                if (!TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
                {
                    Material = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, Material - 1));
                firstrow.GetCell(Material).SetCellValue("物料");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, Material, headrow.LastCellNum - 1));
            }
            else if (!IsMaterial && IsProcedure)
            {
                int Procedure = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, Procedure - 1));
                firstrow.GetCell(Procedure).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, Procedure, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither group, the whole of row 0 becomes a single merge from column 0 to
                // the last used column.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }

        }

        /// <summary>
        /// Adds DataField.Length caption cells to headrow and matching empty styled cells to
        /// firstrow. It either appends them at the end or shifts existing caption text right to
        /// make room at InsertIndex.
        /// </summary>
        public static void AddField(NPOI.SS.UserModel.ICellStyle cellStyle, string[] DataField, NPOI.SS.UserModel.IRow headrow, NPOI.SS.UserModel.IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // An empty array returns at once, so no cells are created.
            if (DataField.Length == 0)
            {
                return;
            }

            // New cells are always created past the current end, and existing captions are moved
            // by copying their text, not by moving cells.
            int Index = headrow.LastCellNum;

            for (int i = 0; i < DataField.Length; i++)
            {
                // Creating this cell raises headrow.LastCellNum by one, and the shift loop below
                // depends on that.
                NPOI.SS.UserModel.ICell cell = headrow.CreateCell(Index + i);
                cell.CellStyle = cellStyle;
                cell.SetCellType(NPOI.SS.UserModel.CellType.String);

                // The matching group-row cell is blank and gets the same style, so a later merge
                // covers a styled cell.
                NPOI.SS.UserModel.ICell startCell = firstrow.CreateCell(Index + i);
                startCell.CellStyle = cellStyle;
                startCell.SetCellType(NPOI.SS.UserModel.CellType.String);
                startCell.SetCellValue("");


                // In append mode the new cell at the end receives the caption directly, and
                // InsertIndex is ignored.
                if (IsLastOne)
                {
                    cell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    // Copies each caption one step right, from the new last cell down to
                    // InsertIndex + i + 1. It indexes Cells by list position, so it relies on the
                    // row's cells running without gaps from column 0. Example: captions A B C D E,
                    // InsertIndex 2 and Name "表体" with field X give A B 表体X C D E.
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    // Adding i places the fields after one another, because each earlier field has
                    // already taken the slot before this one.
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }

        }

        /// <summary>
        /// 封装表格所需要的列数
        /// </summary>
        public void PackTableColumn(System.Collections.Generic.List<Column> tableColumn, int exceType, System.Collections.Generic.List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> defineList)
        {
            // 表头自定义值DIY字段是否是NVARCHAR类型
            System.Collections.Generic.List<int> NVARCHARList = new System.Collections.Generic.List<int>() { 6, 7, 8, 9, 10, 11, 12 };

            // 表头
            var headerDefine = defineList.Where(s => s.DetailPart == 0).ToList();
            // As in the expense bill, header fields follow "Comment" in defineList order.
            int headerIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn column in headerDefine)
            {
                string columnType = "BillDIY_";

                if (NVARCHARList.Contains(column.FiledType))
                {
                    columnType = "BillDIYFullName_";
                }
                Column tableIndex = new Column()
                {
                    DataField = columnType + column.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = column.DisplayName,
                    IsUserDefine = true,
                    MaxLength = column.FiledType == 2 ? column.DataLen : 1000,
                    DetailPart = column.DetailPart,
                    DataType = GetDataTypeByDataTypeID(column.DataTypeID)

                };

                tableColumn.Insert(headerIndex, tableIndex);
                headerIndex += 1;
            }

            // 表尾
            var DetailDefine = defineList.Where(s => s.DetailPart == 1).ToList();
            // Body fields follow "Remarks". They get the "UdS" name form and the "表体" caption
            // prefix, which keeps them separate from header fields built from the same
            // user-defined column name.
            headerIndex = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn column in DetailDefine)
            {
                string columnType = "BillDIY_";

                if (NVARCHARList.Contains(column.FiledType))
                {
                    columnType = "BillDIYFullName_";
                }

                Column tableIndex = new Column()
                {
                    DataField = columnType + column.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + column.DisplayName,
                    IsUserDefine = true,
                    MaxLength = column.FiledType == 2 ? column.DataLen : 1000,    
                    DetailPart = column.DetailPart,
                    DataType = GetDataTypeByDataTypeID(column.DataTypeID)
                };

                tableColumn.Insert(headerIndex, tableIndex);
                headerIndex += 1;
            }
        }
    }
}
