/*
 * Prepares the purchase-request import and detail-export templates by inserting user-defined
 * columns into an existing workbook, and builds the matching column list used for those columns.
 * PacketExcel edits the first sheet's two header rows: ExcelCreateCell inserts head columns after
 * 摘要 and detail columns after 备注, ProcessData hands each required column to RedData, and
 * AddMergedRegion rebuilds the row-0 group merges over the widened row, so the three run in that
 * order. PacketDetailExcel works on a single header row and adds only detail columns.
 * PackTableColumn mirrors the same placement on a list of Column, giving each custom column a
 * BillDIY_ or BillDIYFullName_ field name.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XWPF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ICell = NPOI.SS.UserModel.ICell;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.BuyBill
{
    /// <summary>
    /// 购货申请单
    /// </summary>
    [IocServiceNamed("BUYREQUESTBILL_VCHTYPE_PacketExcel")]
    public class PacketBuyRequestBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// Returns ERROR with a message for a missing file, a null first sheet or any exception.
        /// Otherwise ResultData is newFilePath.
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            ResultOutput output = new ResultOutput();
            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    output.Code = "ERROR";
                    output.Msg = "文件不存在";
                    return output;
                }

                var ExcelType = GetExcelType(sourceFilePath);

                IWorkbook workbook = null;

                using (var fileStream = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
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

                    // Row 0 holds group titles and row 1 holds captions. Unlike the base
                    // templates, they are passed in sheet order.
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);
                    ProcessData(workbook, sheet, secondrow);
                    AddMergedRegion(sheet, firstrow, secondrow);

                }

                // Create truncates, so an existing file at newFilePath is fully replaced by
                // this workbook.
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

        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<UdColumn> definelist)
        {
            #region 添加自定义列
            // Columns are placed one past their anchor caption. 备注 is searched only after the head
            // insert, so its index reflects the row as that call left it.
            var pos = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            List<UdColumn> defList = definelist.Where(s => s.DetailPart == (int)DetailPart.Head).ToList();
            AddBillUseDefine(workbook, defList, firstrow, secondrow, pos + 1, "", false);

            pos = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            defList = definelist.Where(s => s.DetailPart == (int)DetailPart.Detal).ToList();
            // Detail columns are passed the 表体 text, which PackTableColumn also puts in front of
            // detail captions.
            AddBillUseDefine(workbook, defList, firstrow, secondrow, pos + 1, "表体", false);
            #endregion
        }

        /// <summary>
        /// 必填列标红
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="secondrow"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            // Each listed caption is looked up in the caption row and its index is handed to
            // RedData. A caption that is absent gives index -1.
            string[] NeedColumnListname = new string[] { "商品信息", "表体需求日期", "数量" };
            int pos = 0;
            foreach (string item in NeedColumnListname)//配置购货申请单模板行列
            {
                pos = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, pos);
            }
        }

        /// <summary>
        /// Rebuilds every merge in row 0 from the current caption row, so it must run after the
        /// custom columns are inserted.
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            //添加合并区域
            int i;

            //先把之前的合并区域删除
            for (i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removes all merges the template had, starting from the highest index, since each
                // removal shifts the indices of later regions down.
                sheet.RemoveMergedRegion(i);
            }

            var pos = secondrow.Cells.FindIndex(s => s.StringCellValue == "商品信息");

            // With 商品信息 at index 4 and LastCellNum 12, the head group spans columns 0 to 3 and the
            // 表体信息 group spans columns 4 to 11.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, pos - 1));
            firstrow.GetCell(pos).SetCellValue("表体信息");
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, pos, secondrow.LastCellNum - 1));

        }

        /// <summary>
        /// Builds the detail-export template with the same load, error and save handling as
        /// PacketExcel. Here row 0 is the only header row, only detail custom columns are added,
        /// and there is no merge step.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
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

                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;

                using (var sourceStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, sourceStream);

                    ISheet sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        output.Code = "ERROR";
                        output.Msg = "Excel中的工作薄不存在";
                        return output;
                    }

                    // Row 0 is the caption row here and is passed as secondrow.
                    IRow headrow = sheet.GetRow(0);
                    ExcelCreateDetailCell(sheet, workbook, headrow, definelist);
                }

                using (FileStream targetStream = File.Create(newFilePath))
                {
                    workbook.Write(targetStream, false);
                }

                output.ResultData = newFilePath;
            }
            catch (Exception ex)
            {
                output.Code = "ERROR";
                output.Msg = ex.Message;
            }

            return output;
        }

        /// <summary>
        /// Calls AddBillUseDefine with no title row, an empty prefix and the last flag set, unlike
        /// the two-row calls in ExcelCreateCell.
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<UdColumn> definelist)
        {
            var pos = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            List<UdColumn> detailList = definelist.Where(s => s.DetailPart == (int)DetailPart.Detal).ToList();
            AddBillUseDefine(workbook, detailList, null, secondrow, pos + 1, "", true);
        }

        /// <summary>
        /// Replaces row-0 merges for a detail sheet split into material and procedure groups. The
        /// procedure group counts only when UserConfigSetting.allowprocessfunction is true.
        /// </summary>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            //先把之前的合并区域删除
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            IsProcedure = IsProcedure && UserConfigSetting.allowprocessfunction;

            if (IsMaterial && IsProcedure)
            {
                // With both groups, the columns before 物料加工工序信息 merge, 物料 labels the material
                // group up to 加工工序信息, and 工序 labels the procedure group through the last column.
                var materialPos = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, materialPos - 1));
                firstrow.GetCell(materialPos).SetCellValue("物料");

                var procedurePos = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialPos, procedurePos - 1));
                firstrow.GetCell(procedurePos).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, procedurePos, headrow.LastCellNum - 1));
                return;
            }

            if (IsMaterial && !IsProcedure)
            {
                var materialPos = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                // Without process functions, the material group starts at 物料信息 instead of
                // 物料加工工序信息.
                if (!UserConfigSetting.allowprocessfunction)
                {
                    materialPos = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, materialPos - 1));
                firstrow.GetCell(materialPos).SetCellValue("物料");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialPos, headrow.LastCellNum - 1));
                return;
            }

            if (!IsMaterial && IsProcedure)
            {
                var procedurePos = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, procedurePos - 1));
                firstrow.GetCell(procedurePos).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, procedurePos, headrow.LastCellNum - 1));
                return;
            }

            // With neither group, row 0 becomes one merge across every column.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
        }

        /// <summary>
        /// Appends DataField.Length cells to both rows and writes the captions as Name plus each
        /// field; the new row-0 cells get an empty string. firstrow must not be null. An empty
        /// DataField returns at once.
        /// </summary>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            if (DataField.Length == 0)
            {
                return;
            }

            int lastCell = headrow.LastCellNum;
            for (int i = 0; i < DataField.Length; i++)
            {
                ICell headCell = headrow.CreateCell(lastCell + i);
                headCell.CellStyle = cellStyle;
                headCell.SetCellType(CellType.String);

                ICell firstCell = firstrow.CreateCell(lastCell + i);
                firstCell.CellStyle = cellStyle;
                firstCell.SetCellType(CellType.String);
                firstCell.SetCellValue("");

                // IsLastOne writes captions straight into the appended cells and keeps the
                // existing order.
                if (IsLastOne)
                {
                    headCell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    //插入位置之后的列依次后移
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        // Only caption text moves, not styles. For captions [A,B,C], InsertIndex 1
                        // and one field X: cell 3 is added, C moves to 3, B moves to 2, and X is
                        // written at 1, giving [A,X,B,C].
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
            // FiledType values 6 to 12 get the BillDIYFullName_ prefix; all others get BillDIY_.
            List<int> fullNameTypes = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };

            //表头自定义列 加在摘要后
            List<UdColumn> defList = defineList.Where(s => s.DetailPart == (int)DetailPart.Head).ToList();
            // Head columns go right after Comment. If no Comment column exists, Find returns null,
            // IndexOf gives -1, and insertion starts at 0.
            int pos = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
            foreach (UdColumn item in defList)
            {
                string prefix = "BillDIY_";
                if (fullNameTypes.Contains(item.FiledType))
                {
                    prefix = "BillDIYFullName_";
                }
                // UD in the name becomes Ud, so a head column named UD1 of type 3 becomes
                // BillDIY_Ud1. MaxLength is DataLen only for FiledType 2; otherwise it is 1000.
                Column column = new Column
                {
                    DataField = prefix + item.UserDefineColumnName.Replace("UD", "Ud"),
                    Caption = item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(pos, column);
                // Advancing pos keeps the inserted columns in defineList order.
                pos++;
            }

            //表体自定义列 加在备注后
            defList = defineList.Where(s => s.DetailPart == (int)DetailPart.Detal).ToList();
            // Remarks is looked up after the head inserts, so its index already counts them.
            pos = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
            foreach (UdColumn item in defList)
            {
                string prefix = "BillDIY_";
                if (fullNameTypes.Contains(item.FiledType))
                {
                    prefix = "BillDIYFullName_";
                }
                // Detail names use UdS and a 表体 caption prefix, so UD1 of type 7 becomes
                // BillDIYFullName_UdS1, captioned 表体 plus DisplayName.
                Column column = new Column
                {
                    DataField = prefix + item.UserDefineColumnName.Replace("UD", "UdS"),
                    Caption = "表体" + item.DisplayName,
                    IsUserDefine = true,
                    MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                    DetailPart = item.DetailPart,
                    DataType = GetDataTypeByDataTypeID(item.DataTypeID)
                };
                tableColumn.Insert(pos, column);
                pos++;
            }
        }
    }
}
