namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SelfMade
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Galbenia.Dependency;
    using static CoreModules.UI.Tools.Excel.Import.PacketColumnList;
    using TelriDor.Web.Config;
    using TelriDor.Web.CoreModules.UI.Tools.Excel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;

    /// <summary>
    /// The packet self made check bill.
    /// </summary>
    [IocServiceNamed("SELFMADE_STOCKCHECKBILL_VCHTYPE_PacketExcel")]
    public class PacketSelfMadeCheckBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// The packet excel.
        /// </summary>
        /// <param name="sourceFilePath">
        /// The source file path.
        /// </param>
        /// <param name="definelist">
        /// The define list.
        /// </param>
        /// <param name="newFilePath">
        /// The new file path.
        /// </param>
        /// <returns>
        /// The <see cref="ResultOutput"/>.
        /// </returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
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
                IWorkbook wk = null;
                // The template is opened read-only but shares read/write, so other holders of the
                // file do not block building the workbook in memory.
                using (FileStream fs =
                    File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    wk = CreateWorkBook(excelType, fs);
                    ISheet sheet = null;
                    sheet = wk.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 holds the grouped section headers, and row 1 holds the column titles
                    // that the lookups search.
                    var headrow = sheet.GetRow(0);
                    var firstrow = sheet.GetRow(1);
                    // Columns are added first, then dropdowns and required marks, then merges. The
                    // merges read LastCellNum, so every added column must already exist.
                    ExcelCreateCell(sheet, wk, firstrow, headrow, definelist);
                    ProcessData(wk, sheet, firstrow);
                    AddMergedRegion(sheet, firstrow, headrow);
                }

                // The output is written only after the source stream is closed, so the workbook
                // lives entirely in memory at this point.
                using (FileStream fs = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    // The false argument tells NPOI not to leave the stream open after writing.
                    wk.Write(fs, false);
                    fs.Close();
                }

                wk = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception exist)
            {
                result.Code = "ERROR";
                result.Msg = exist.Message;
                return result;
            }
        }

        /// <summary>
        /// The excel create cell.
        /// </summary>
        /// <param name="sheet">
        /// The sheet.
        /// </param>
        /// <param name="workbook">
        /// The workbook.
        /// </param>
        /// <param name="headrow">
        /// The headrow.
        /// </param>
        /// <param name="firstrow">
        /// The firstrow.
        /// </param>
        /// <param name="definelist">
        /// The definelist.
        /// </param>
        public static void ExcelCreateCell(
    ISheet sheet,
    IWorkbook workbook,
    IRow headrow,
    IRow firstrow,
    List<UdColumn> definelist)
        {
        }

        /// <summary>
        /// The add use define.
        /// </summary>
        /// <param name="workbook">
        /// The workbook.
        /// </param>
        /// <param name="ColumnList">
        /// The column list.
        /// </param>
        /// <param name="firstrow">
        /// The firstrow.
        /// </param>
        /// <param name="InsertIndex">
        /// The insert index.
        /// </param>
        /// <param name="Name">
        /// The name.
        /// </param>
        public static void AddUseDefine(
    IWorkbook workbook,
    List<UdColumn> ColumnList,
    IRow firstrow,
    int InsertIndex,
    string Name = "")
        {
            // An empty list leaves the row unchanged.
            if (ColumnList.Count <= 0)
            {
                return;
            }

            // New columns are appended after the current last cell. Example: with LastCellNum = 12
            // and three user columns, cells 12, 13 and 14 are created.
            int LastCellIndex = firstrow.LastCellNum;
            var sheet = firstrow.Sheet;

            for (int i = 0; i < ColumnList.Count; i++)
            {
                int CellIndex = LastCellIndex + i;

                var cellStyle = CreateCellStyle(workbook, ColumnList[i].IsNullable);

                var cell = firstrow.CreateCell(CellIndex);
                cell.CellStyle = cellStyle;
                cell.SetCellType(CellType.String);
                // The captions from InsertIndex + i on move one cell right, and the title takes
                // that place. Name is prefixed to every display name.
                for (int j = firstrow.LastCellNum - 1; j > InsertIndex + i; j--)
                {
                    firstrow.Cells[j].SetCellValue(firstrow.Cells[j - 1].StringCellValue);
                }
                firstrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DisplayName);

                // Each new column gets the same style and a width of 20 across the sheet.
                ApplyColumnStyle(sheet, CellIndex, cellStyle, 20);
            }
        }

        /// <summary>
        /// The process data.
        /// </summary>
        /// <param name="workbook">
        /// The workbook.
        /// </param>
        /// <param name="sheet">
        /// The sheet.
        /// </param>
        /// <param name="headrow">
        /// The headrow.
        /// </param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            // These required columns are styled by RedData. A title missing from the row gives
            // index -1.
            string[] redWord = new string[] { "产成品信息", "生产类型", "产成品数量" };

            // 必输项
            int idx = 0;
            foreach (var a in redWord)
            {
                // Matching is by exact cell text, so any change to a template title must be made
                // here too.
                idx = headrow.Cells.FindIndex(s => s.StringCellValue == a);
                RedData(workbook, sheet, idx);
            }

            // 生产类型
            idx = headrow.Cells.FindIndex(s => s.StringCellValue == "生产类型");
            // The production-type column is limited to these three values.
            var downWord = new string[] { "正常", "工序加工", "返工" };
            DropDownBoxData(sheet, idx, downWord);

            // 质检方式
            if (UserConfigSetting.AllowSelfMadeQC)
            {
                idx = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                downWord = new string[] { "不启用", "全检", "抽检", "免检" };
                DropDownBoxData(sheet, idx, downWord);
            }

            // 工序计价方式
            if (UserConfigSetting.allowprocessfunction)
            {
                // 工艺流程管理/ 计价方式
                idx = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
                var downWord1 = new string[] { "严格工序流程", "非严格工序流程" };
                DropDownBoxData(sheet, idx, downWord1);

                idx = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
                downWord1 = new string[] { "计件", "计时" };
                DropDownBoxData(sheet, idx, downWord1);

                // 允许超额移交
                idx = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
                // Only one value is offered, so the cell is either this value or left empty.
                downWord = new string[] { "是" };
                DropDownBoxData(sheet, idx, downWord);
            }
        }

        /// <summary>
        /// The add merged region.
        /// </summary>
        /// <param name="sheet">
        /// The sheet.
        /// </param>
        /// <param name="headrow">
        /// The headrow.
        /// </param>
        /// <param name="firstrow">
        /// The firstrow.
        /// </param>
        public static void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            // 删除以前的结构
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            // xx信息分表头
            var idx1 = headrow.Cells.FindIndex(s => s.StringCellValue == "表体车间信息");
            var idx2 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
            // LastCellNum is one past the last used column, so idx3 - 1 below is the final column.
            // Example: with 18 cells, the material section runs to column 17.
            int idx3 = headrow.LastCellNum;
            // When process functions are on, the material section ends at the material-process
            // title, and a separate process section runs to the end of the row.
            if (UserConfigSetting.allowprocessfunction)
            {
                idx2 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                idx3 = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
            }

            // FindIndex returns a position in the row's Cells list, so it matches the column
            // number only while the row has no empty gaps. Each marker title must be present, or
            // the range end becomes -2. Example: idx1 = 5 merges columns 0 to 4 under the product
            // section.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, idx1 - 1));
            // The label goes into the first cell of the next section, which is also where that
            // section's merge starts.
            firstrow.GetCell(idx1).SetCellValue("产成品");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx1, idx2 - 1));
            firstrow.GetCell(idx2).SetCellValue("物料");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx2, idx3 - 1));
            if (UserConfigSetting.allowprocessfunction)
            {
                firstrow.GetCell(idx3).SetCellValue("工序");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx3, headrow.LastCellNum - 1));
            }
        }

        /// <summary>
        /// The packet detail excel.
        /// </summary>
        /// <param name="sourceFilePath">
        /// The source file path.
        /// </param>
        /// <param name="IsMaterial">
        /// The is material.
        /// </param>
        /// <param name="IsProcedure">
        /// The is procedure.
        /// </param>
        /// <param name="definelist">
        /// The definelist.
        /// </param>
        /// <param name="newFilePath">
        /// The new file path.
        /// </param>
        /// <returns>
        /// The <see cref="ResultOutput"/>.
        /// </returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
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

                // 壳表Excel类型
                var excelType = GetExcelType(sourceFilePath);

                IWorkbook wk = null;
                using (FileStream fs =
                    File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    wk = CreateWorkBook(excelType, fs);
                    ISheet sheet = null;
                    sheet = wk.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // The detail template has only one header row, so row 0 is where user columns
                    // are added.
                    var firstrow = sheet.GetRow(0);
                    ExcelCreateDetailCell(sheet, wk, firstrow, definelist);
                }

                using (FileStream fs = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    wk.Write(fs, false);
                    fs.Close();
                }

                wk = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (Exception exist)
            {
                result.Code = "ERROR";
                result.Msg = exist.Message;
                return result;
            }
        }

        /// <summary>
        /// The excel create detail cell.
        /// </summary>
        /// <param name="sheet">
        /// The sheet.
        /// </param>
        /// <param name="workbook">
        /// The workbook.
        /// </param>
        /// <param name="firstrow">
        /// The firstrow.
        /// </param>
        /// <param name="definelist">
        /// The definelist.
        /// </param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow firstrow, List<UdColumn> definelist)
        {
            string[] bodyKey = new string[] { };
            string[] bodyContain = new string[] { };

            // 表头 = 序列号备注2
            int idx1 = firstrow.Cells.FindIndex(s => s.StringCellValue == "序列号备注2");

            // 表身自定义
            var bodyList = definelist.Where(s => s.DetailPart == 1).ToList();
            // Only body-part user columns (DetailPart 1) are added to the detail sheet. The insert
            // position is just after the serial-number remark 2 column.
            AddUseDefine(workbook, bodyList, firstrow, idx1 + 1);
        }

        /// <summary>
        /// The add merged detail region.
        /// </summary>
        /// <param name="sheet">
        /// The sheet.
        /// </param>
        /// <param name="headrow">
        /// The headrow.
        /// </param>
        /// <param name="firstrow">
        /// The firstrow.
        /// </param>
        /// <param name="IsMaterial">
        /// The is material.
        /// </param>
        /// <param name="IsProcedure">
        /// The is procedure.
        /// </param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            // 删除以前的结构
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }

            // The process section counts only when both the caller asks for it and the setting
            // enables process functions.
            IsProcedure = IsProcedure && UserConfigSetting.allowprocessfunction;

            if (IsMaterial && IsProcedure)
            {
                // 物料分表头
                int idx1 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, idx1 - 1));
                firstrow.GetCell(idx1).SetCellValue("物料");

                // 工序分表头
                int idx2 = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx1, idx2 - 1));
                firstrow.GetCell(idx2).SetCellValue("工序");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx2, headrow.LastCellNum - 1));
            }
            else if (IsMaterial && !IsProcedure)
            {
                // The material title depends on the setting: the material-process title when
                // process functions are on, and the plain material title otherwise.
                int idx1 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                if (!UserConfigSetting.allowprocessfunction)
                {
                    idx1 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, idx1 - 1));
                firstrow.GetCell(idx1).SetCellValue("物料");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx1, headrow.LastCellNum - 1));
            }
            else if (!IsMaterial && IsProcedure)
            {
                int idx1 = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, idx1 - 1));
                firstrow.GetCell(idx1).SetCellValue("工序");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, idx1, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither section requested, the whole header row becomes one merged block.
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }
        }

        /// <summary>
        /// The pack table column.
        /// </summary>
        /// <param name="tableColumn">
        /// The table column.
        /// </param>
        /// <param name="exceType">
        /// The exce type.
        /// </param>
        /// <param name="defineList">
        /// The define list.
        /// </param>
        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {
        }
    }
}
