/*
 * Prepares a spreadsheet for one bill type by adding user-defined columns to an existing workbook
 * and saving it to a new path. The named IoC registration lets callers select this class by key.
 * PacketExcel and PacketDetailExcel each load the first sheet of the source file, change its
 * caption row in memory, and write the whole workbook to the new path. Both report the outcome in
 * a ResultOutput instead of throwing. PackTableColumn applies the same placement rule to a list of
 * Column definitions, so the column list and the spreadsheet captions line up.
 */
using Galbenia.Dependency;
using ICSharpCode.SharpZipLib.Tar;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using SixLabors.ImageSharp.Processing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SaleBill
{
    [IocServiceNamed("PRICERESPONSE_VCHTYPE_PacketExcel")]
    public class PacketPriceResponseBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// On success the new path is returned in ResultData. Any exception from the file or NPOI
        /// calls is caught and becomes Code "ERROR" with the exception message, so callers must
        /// check Code rather than catch.
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet is null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // In the bill sheet, row 0 holds the group labels and row 1 holds the column
                    // captions that every later lookup by caption searches.
                    var firstrow = sheet.GetRow(0);
                    var secondrow = sheet.GetRow(1);
                    // Columns must be inserted before the next two calls. Those calls find columns
                    // by caption, and the insertion shifts their positions.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);

                    ProcessData(workbook, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);
                }

                // Create truncates an existing file, so no old trailing bytes stay at the end
                // when the new content is shorter than the old file.
                using (FileStream ms = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(ms, false); ms.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception e)
            {
                result.Code = "ERROR";
                result.Msg = e.Message;
                return result;
            }
        }

        /// <summary>
        /// Places header-part fields (DetailPart 0) right after the "摘要" caption and detail-part
        /// fields (DetailPart 1) right after "备注", passing the "表体" prefix for the second group.
        /// The second lookup runs after the first insertion, so it sees the shifted positions. If a
        /// caption is missing, FindIndex yields -1 and insertion starts at column 0.
        /// </summary>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<Import.PacketColumnList.UdColumn> definelist)
        {
            int insertIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            List<Import.PacketColumnList.UdColumn> templist = definelist.Where(s => s.DetailPart == 0).ToList();
            AddBillUseDefine(workbook, templist, firstrow, secondrow, insertIndex + 1, "", false);
            insertIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            templist = definelist.Where(s => s.DetailPart == 1).ToList();
            AddBillUseDefine(workbook, templist, firstrow, secondrow, insertIndex + 1, "表体", false);

        }
        /// <summary>
        /// Passes each of the three captions' current column index to RedData, one at a time. As in
        /// ExcelCreateCell, a missing caption gives index -1.
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            var redList = new string[] { "商品信息", "数量下限" ,"单价"};
            int insertIndex = 0;
            foreach (var item in redList)
            {
                insertIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, insertIndex);
            }
        }

        /// <summary>
        /// Rebuilds the row-0 grouping from scratch. Example: with "商品信息" at column 5, "抹零金额" at 12
        /// and LastCellNum 15, it merges columns 0–4, 5–11 and 12–14. It writes "表体信息" into column
        /// 5 and "表尾信息" into column 12, while the first group keeps whatever text cell 0 already
        /// holds.
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // Removing from the highest index down keeps the remaining indices valid while the
            // region list shrinks.
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
                sheet.RemoveMergedRegion(i);
            int columnBegion = secondrow.Cells.FindIndex(s => s.StringCellValue == "商品信息");
            int columnMiddle = secondrow.Cells.FindIndex(s => s.StringCellValue == "抹零金额");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnBegion - 1));
            firstrow.GetCell(columnBegion).SetCellValue("表体信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnBegion, columnMiddle - 1));
            firstrow.GetCell(columnMiddle).SetCellValue("表尾信息");
            // LastCellNum is one past the last used column, hence the -1.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnMiddle, secondrow.LastCellNum - 1));
        }

        /// <summary>
        /// Follows the same load, modify and write flow and error reporting as PacketExcel. Here
        /// only the caption row in row 0 is changed, and no merging or RedData pass is done.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet is null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    var firstrow = sheet.GetRow(0);
                    // Row 0 is passed where ExcelCreateDetailCell expects its caption row, because
                    // the detail sheet keeps its captions in the first row.
                    ExcelCreateDetailCell(sheet, workbook, firstrow, definelist);

                }

                using (FileStream ms = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(ms, false); ms.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception e)
            {
                result.Code = "ERROR";
                result.Msg = e.Message;
                return result;
            }
        }
        /// <summary>
        /// Inserts detail-part fields after the "备注" caption without a caption prefix, passing null
        /// for the group row and true as the last flag to AddBillUseDefine.
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<Import.PacketColumnList.UdColumn> definelist)
        {


            string[] DataField = new string[] { };
            string[] DataName = new string[] { };
            int insertIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");

            List<Import.PacketColumnList.UdColumn> templist = definelist.Where(s => s.DetailPart == 1).ToList();



            AddBillUseDefine(workbook, templist, null, secondrow, insertIndex + 1, "", true);
        }

        /// <summary>
        /// Groups row 0 by the captions found in headrow and writes each group's label into
        /// firstrow at that group's first column. The material and procedure flags choose between
        /// one, two or three merged ranges.
        /// </summary>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--)
                sheet.RemoveMergedRegion(i);
            // Procedure grouping applies only when the process feature is enabled in
            // UserConfigSetting. Otherwise a true IsProcedure is treated as false, and the
            // material-only or single-range branch runs.
            IsProcedure = IsProcedure && TelriDor.Web.Config.UserConfigSetting.allowprocessfunction;
            // With both flags set, the columns before "物料加工工序信息" form the first group, the columns
            // from there up to "加工工序信息" form the material group, and the rest form the procedure
            // group.
            if (IsMaterial & IsProcedure)
            {
                int columnmiddle = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnmiddle - 1));
                firstrow.GetCell(columnmiddle).SetCellValue("物料");
                int columnend = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnmiddle, columnend - 1));
                firstrow.GetCell(columnend).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnend, headrow.LastCellNum - 1));
            }
            else if (IsMaterial && !IsProcedure)
            {
                int columnend = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                // When the process feature is off, the material group starts at "物料信息" instead.
                if (!TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
                {
                    columnend = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }

                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnend - 1));
                firstrow.GetCell(columnend).SetCellValue("物料");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnend, headrow.LastCellNum - 1));

            }
            else if (!IsMaterial && IsProcedure)
            {
                int columnend = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnend - 1));
                firstrow.GetCell(columnend).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, columnend, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither flag set, the whole header row becomes one merged range.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }

        }
        /// <summary>
        /// Adds DataField.Length captions, each written as Name plus the field. New cells are
        /// always appended at the end of both rows, and the first row's new cells stay empty. With
        /// IsLastOne set, the caption goes into the appended cell. Otherwise the captions right of
        /// the target move one cell right, and the caption is written at InsertIndex + i.
        /// </summary>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            if (DataField.Length == 0)
            {
                return;
            }
            // LastCellNum is read once here so the appended cells get consecutive columns, even
            // though it grows inside the loop.
            int lastCellNum = headrow.LastCellNum;
            for (int i = 0; i < DataField.Length; i++)
            {
                var newcell = headrow.CreateCell(lastCellNum + i);
                newcell.CellStyle = cellStyle;
                newcell.SetCellType(CellType.String);
                var firstnewcell = firstrow.CreateCell(lastCellNum + i);
                firstnewcell.CellStyle = cellStyle;
                firstnewcell.SetCellType(CellType.String);
                firstnewcell.SetCellValue("");
                if (IsLastOne)
                {
                    newcell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    // Example: with captions [A, B, C], InsertIndex 1 and one field x, LastCellNum
                    // is 4 after appending. j then runs 3 and 2, copying C and B rightwards, and
                    // cell 1 becomes x, giving [A, x, B, C]. Only text moves, not styles or lower
                    // rows. Cells is indexed by list position, which equals the column number only
                    // when the row has no gaps.
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }

        /// <summary>
        /// Header-part fields go right after the "Comment" column and detail-part fields right
        /// after "Remarks". They keep defineList order because InsertIndex advances after each
        /// insert.
        /// </summary>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<Import.PacketColumnList.UdColumn> defineList)
        {
            // Field types 6 to 12 get the "BillDIYFullName_" data-field prefix, and all other
            // types get "BillDIY_".
            var DIYFiledTypeList = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };

            var templist = defineList.Where(s => s.DetailPart == 0).ToList();
            // If no "Comment" column exists, Find returns null and IndexOf gives -1 unless the
            // list holds a null, so insertion starts at index 0.
            int InsertIndex = tableColumn.IndexOf(tableColumn.Find(v =>
                    {
                        return v.DataField == "Comment";
                    })) + 1;
            foreach (var item in templist)
            {
                var DIYFlag = "BillDIY_";
                if (DIYFiledTypeList.Contains(item.FiledType))
                {
                    DIYFlag = "BillDIYFullName_";
                }
                // Example: a UserDefineColumnName of "UD1" with FiledType 7 becomes the DataField
                // "BillDIYFullName_Ud1", and Replace rewrites every "UD" in the name. MaxLength
                // takes DataLen only for FiledType 2 and is 1000 otherwise.
                var column = new Column()
                {
                    DataField = DIYFlag + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(InsertIndex, column);
                InsertIndex++;
            }
            templist = defineList.Where(s => s.DetailPart == 1).ToList();
            // The same null-to-index-0 rule applies when no "Remarks" column exists.
            InsertIndex = tableColumn.IndexOf(tableColumn.Find(v =>
            {
                return v.DataField == "Remarks";
            })) + 1;
            foreach (var item in templist)
            {
                var DIYFlag = "BillDIY_";
                if (DIYFiledTypeList.Contains(item.FiledType))
                {
                    DIYFlag = "BillDIYFullName_";
                }
                // Detail-part names use "UdS" in place of "UD", so "UD1" ends in "UdS1". The
                // caption gets the same "表体" prefix that ExcelCreateCell passes for detail fields.
                var column = new Column()
                {
                    DataField = DIYFlag + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(InsertIndex, column);
                InsertIndex++;
            }
        }
    }
}
