/*
 * Turns an Excel import template into a BOM template that carries the user-defined columns.
 * `PacketExcel` loads the workbook and treats sheet row 1 as the caption row and row 0 as the
 * group-title row. It then appends the fixed caption groups, each followed by its user-defined
 * columns, and styles the required columns. It adds the dropdown columns, rebuilds the row-0
 * merged group titles and writes the result to a new path. The procedure and side-product groups
 * appear only when `UserConfigSetting` enables them. Column positions are always found again by
 * caption text, never stored, because each insertion shifts later cells.
 */
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UdColumn = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;

namespace TelriDor.Web.BasicConfigModules.Common.Excel.Helper
{
    /// <summary>
    /// 生成Excel实现类所在命名空间及实现类名称
    /// </summary>
    [IocServiceNamedAttribute("STANDARADBOM_IMPORT_PacketExcel")]
    public class PacketBomAppManager : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 添加用户自定义列头--生成模板Excel
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="definelist"></param>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Every failure, including a thrown exception, is reported through `Code` "ERROR" and
            // `Msg`. On success `ResultData` holds the new file's path.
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
                using (FileStream fs = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate,
                    System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    // `GetExcelType` and `CreateWorkBook` come from `ExcelHelper` and choose how
                    // the workbook is read from the stream.
                    workbook = CreateWorkBook(type, fs);
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    // Row 0 receives the merged group titles and row 1 holds the column captions.
                    IRow row = sheet.GetRow(0);
                    IRow row_first = sheet.GetRow(1);
                    // The caption row (row 1) goes in as `headrow` and row 0 as `firstrow`.
                    // Captions must exist before `ProcessData` and `AddMergedRegion`, because both
                    // locate columns by caption text.
                    ExcelCreateCell(sheet, workbook, row_first, row, definelist);
                    ProcessData(workbook, sheet, row_first);
                    AddMergedRegion(sheet, row_first, row);
                }

                // The workbook is saved to a separate path, so the template itself is never
                // overwritten.
                using (FileStream write = File.Create(newFilePath))
                {
                    workbook.Write(write);
                    write.Close();
                }

                workbook = null;

                result.ResultData = newFilePath;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 创建单元格
        /// </summary>
        /// <param name="sheet"></param>
        private void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            // One bold, centred style is shared by every cell this method adds, in both rows.
            ICellStyle fieldStyle = workbook.CreateCellStyle();
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            fieldStyle.SetFont(font);
            fieldStyle.Alignment = HorizontalAlignment.Center;
            fieldStyle.VerticalAlignment = VerticalAlignment.Center;

            int index = 0;
            string[] datafield = new string[] { };

            // When the procedure feature is off, "工序流程管理" is left out. `ProcessData` then finds no
            // such caption and adds no dropdown for it.
            datafield = new string[] { "BOM类别", "产成品信息", "自由项", "产成品数量", "工序流程管理", "BOM版本号", "定额工时", "摘要" , "说明"};
            if (!Config.UserConfigSetting.allowprocessfunction)
            {
                datafield = datafield.Where(a => a != "工序流程管理").ToArray();
            }
            // With `IsLastOne` true, the captions are appended after the row's last cell and
            // `InsertIndex` is not used.
            AddField(fieldStyle, datafield, headrow, firstrow, index + 1, "", true);
            // The user columns for each group are inserted just after the group's last fixed
            // caption, found again here by its text.
            index = headrow.Cells.FindIndex(s => s.StringCellValue == "说明");
            var HeadUdColumn = definelist.Where(s => s.DetailPart == 0).ToList();
            AddUseDefine(fieldStyle, HeadUdColumn, headrow, firstrow, index + 1, "产成品", false);

            //加工工序信息
            if (Config.UserConfigSetting.allowprocessfunction)
            {
                datafield = new string[] { };
                datafield = new string[] { "加工工序信息", "下一道工序信息", "工作组信息", "车间信息", "计价方式", "单位工时工资", "基本单位工资", "允许超额移交", "负责人信息", "设备名称", "工序备注" };
                AddField(fieldStyle, datafield, headrow, firstrow, index + 1, "", true);
                index = headrow.Cells.FindIndex(s => s.StringCellValue == "工序备注");
                var ProcedureUdColumn = definelist.Where(s => s.DetailPart == 3).ToList();
                AddUseDefine(fieldStyle, ProcedureUdColumn, headrow, firstrow, index + 1, "工序流程", false);
            }

            //物料信息
            datafield = new string[] { };
            datafield = new string[] { "物料信息", "物料数量", "工序信息", "损耗率(%)", "备注" };
            if (!Config.UserConfigSetting.allowprocessfunction)
            {
                datafield = datafield.Where(a => a != "工序信息").ToArray();
            }
            AddField(fieldStyle, datafield, headrow, firstrow, index + 1, "", true);
            // Without the procedure group, `index` would still point at "说明". It is re-read here
            // before the material user columns are placed.
            index = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
            var MaterialUdColumn = definelist.Where(s => s.DetailPart == 2).ToList();
            AddUseDefine(fieldStyle, MaterialUdColumn, headrow, firstrow, index + 1, "物料", false);

            //副产品信息
            if (Config.UserConfigSetting.allowsideproductfunction)
            {
                datafield = new string[] { };
                datafield = new string[] { "副产品信息", "副产品数量", "成本分摊比例", "副产品备注" };
                AddField(fieldStyle, datafield, headrow, firstrow, index + 1, "", true);
                // The side-product group, when enabled, is always the last group in the row.
                index = headrow.Cells.FindIndex(s => s.StringCellValue == "副产品备注");
                var SideProductUdColumn = definelist.Where(s => s.DetailPart == 1).ToList();
                AddUseDefine(fieldStyle, SideProductUdColumn, headrow, firstrow, index + 1, "副产品", false);
            }
        }

        private void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            // Merges are removed from the highest index down, because removing one shifts the
            // indices of those after it.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }
            // `headrow` here is the caption row that `PacketExcel` passes in. Start indices that
            // are -1 mean the group is absent. The template must hold a "BOM编号" caption.
            int start = headrow.Cells.FindIndex(s => s.StringCellValue == "BOM编号");
            int Productionproceduresstartindex = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
            int materialstartindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
            int sideproductstartindex = headrow.Cells.FindIndex(s => s.StringCellValue == "副产品信息");
            // The product title ends just before the procedure group, or before the material group
            // if procedures are off. With "BOM编号" at 0 and "物料信息" at 12, columns 0–11 are merged.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, start, (Productionproceduresstartindex < 0 ? materialstartindex : Productionproceduresstartindex) - 1));
            firstrow.GetCell(start).SetCellValue("产成品");
            if (Productionproceduresstartindex > 0)
            {
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, Productionproceduresstartindex, materialstartindex - 1));
                firstrow.GetCell(Productionproceduresstartindex).SetCellValue("工序流程");
            }
            // `LastCellNum` is one past the last cell index. Without side products, the material
            // title spans to the final column.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialstartindex, (sideproductstartindex < 0 ? headrow.LastCellNum : sideproductstartindex) - 1));
            firstrow.GetCell(materialstartindex).SetCellValue("物料");
            if (sideproductstartindex > 0)
            {
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, sideproductstartindex, headrow.LastCellNum - 1));
                firstrow.GetCell(sideproductstartindex).SetCellValue("副产品");
            }
        }

        /// <summary>
        /// Marks the required columns, then adds dropdowns to the optional selection columns that
        /// are present.
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            string[] redstr = new string[] { "BOM编号", "BOM名称", "产成品信息", "产成品数量", "物料信息", "物料数量" };
            int index = 0;
            ClearRedData(workbook, sheet);
            foreach (string item in redstr)
            {
                index = headrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, index);
            }
            string[] datasourcestr = new string[] { "无工序流程管理", "严格工序流程管理", "非严格工序流程管理" };
            index = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
            // `FindIndex` returns -1 for a missing caption, so the `> 0` check skips dropdowns for
            // disabled features.
            if (index > 0)
            {
                DropDownBoxData(sheet, index, datasourcestr);
            }
            index = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
            if (index > 0)
            {
                datasourcestr = new string[] { "计件", "计时" };
                DropDownBoxData(sheet, index, datasourcestr);
            }
            index = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
            if (index > 0)
            {
                datasourcestr = new string[] { "是", "否" };
                DropDownBoxData(sheet, index, datasourcestr);
            }
        }

        /// <summary>
        /// Adds one cell per name in both rows and leaves the cell in `firstrow` empty. Either the
        /// names are appended, or the existing captions are shifted right and the names are
        /// inserted at `InsertIndex`.
        /// </summary>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            if (DataField.Length == 0)
            {
                return;
            }
            // Taken once before the loop, so the new cells go at `rowlength`, `rowlength`+1 and so
            // on, even as the row grows.
            int rowlength = headrow.LastCellNum;
            for (int i = 0; i < DataField.Length; i++)
            {
                ICell tmpcell = headrow.CreateCell(rowlength + i);
                tmpcell.CellStyle = cellStyle;
                tmpcell.SetCellType(CellType.String);
                ICell firstcell = firstrow.CreateCell(rowlength + i);
                firstcell.CellStyle = cellStyle;
                firstcell.SetCellType(CellType.String);
                firstcell.SetCellValue("");
                if (IsLastOne)
                {
                    tmpcell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    // Shifts captions right by one to open a slot. With 6 cells after `CreateCell`
                    // and an insert at 2, cells 5, 4 and 3 take the values of 4, 3 and 2, and the
                    // name goes in 2.
                    for (int j = headrow.LastCellNum - 1; j > (InsertIndex + i); j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }

        /// <summary>
        /// Works like `AddField`, but takes captions from `DefaultName` with the group prefix. It
        /// is called with `IsLastOne` false, so each column is inserted after the anchor caption
        /// rather than appended.
        /// </summary>
        private void AddUseDefine(ICellStyle cellStyle, List<UdColumn> ColumnList, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            if (ColumnList.Count <= 0)
            {
                return;
            }
            // An empty list returns before any cell is created, so a group without user columns
            // leaves the row unchanged.
            int rowlength = headrow.LastCellNum;
            for (int i = 0; i < ColumnList.Count; i++)
            {
                ICell tmpcell = headrow.CreateCell(rowlength + i);
                tmpcell.CellStyle = cellStyle;
                tmpcell.SetCellType(CellType.String);
                ICell firstcell = firstrow.CreateCell(rowlength + i);
                firstcell.CellStyle = cellStyle;
                firstcell.SetCellType(CellType.String);
                firstcell.SetCellValue("");
                if (IsLastOne)
                {
                    tmpcell.SetCellValue(Name + ColumnList[i].DefaultName);
                }
                else
                {
                    for (int j = headrow.LastCellNum - 1; j > (InsertIndex + i); j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DefaultName);
                }

            }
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
