/*
 * Rewrites the header rows of the first sheet of an existing workbook in memory and saves the
 * result to a new file, reporting status through a ResultOutput. PacketExcel treats sheet row 0 as
 * group titles and row 1 as column captions. ProcessData finds columns in row 1 and attaches
 * dropdown lists to them. AddMergedRegion then rebuilds the merged group spans in row 0.
 * PacketDetailExcel works on row 0 alone and inserts user-defined columns through
 * ExcelCreateDetailCell and AddUseDefine. Every column is found by matching its caption text, so
 * those strings and two UserConfigSetting flags decide which columns are touched.
 */
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks
{
    [Galbenia.Dependency.IocServiceNamed("StockCheck_VCHTYPE_PacketExcel")]
    public class PacketStockCheckBill: ExcelHelper, IPacketAppManger, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// A missing source file or any exception gives Code "ERROR" and a message; on success
        /// ResultData holds newFilePath. The source file is only read, and the output file at
        /// newFilePath is created or overwritten.
        /// </summary>
        public ResultOutput PacketExcel(string sourceFilePath, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                // The existence check runs first, so the OpenOrCreate mode below opens an existing
                // file rather than creating an empty one.
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                // The type derived from the path selects how CreateWorkBook parses the stream;
                // both helpers come from ExcelHelper.
                int excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;

                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath,System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.Read,System.IO.FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);

                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // The helpers below get these rows under swapped parameter names, so the
                    // parameter called headrow in ProcessData and AddMergedRegion receives sheet
                    // row 1, the caption row.
                    IRow headRow = sheet.GetRow(0);
                    IRow firstRow = sheet.GetRow(1);

                    ExcelCreateCell(sheet, workbook, firstRow, headRow, definelist);
                    ProcessData(workbook, sheet, firstRow);

                    // Merging runs last, on the captions as they stand after the earlier steps.
                    AddMergedRegion(sheet, firstRow, headRow); 
                }

                // The workbook is already fully in memory, so the source stream is closed before
                // the output file is created.
                using (System.IO.FileStream fs = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(fs, false);
                    fs.Close();
                }

                //释放资源
                workbook = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (System.Exception ex)
            {
                // Parse and write failures both come back through Msg instead of being thrown to
                // the caller.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist)
        {
        }
        /// <summary>
        /// Appends one styled cell per user-defined column at the end of firstrow. It then shifts
        /// the existing caption text right, so each DisplayName, prefixed by Name, lands at list
        /// position InsertIndex + i.
        /// </summary>
        public static void AddUseDefine(IWorkbook workbook, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> ColumnList, IRow firstrow, int InsertIndex, string Name = "")
        {
            if (ColumnList.Count <= 0)
            {
                return;
            }
            // LastCellNum is one past the last cell's column index, so h is the first free column.
            // It is read once, so the new cells go to h, h+1 and so on.
            int h = firstrow.LastCellNum;
            ISheet sheet = firstrow.Sheet;

            for (int i = 0; i < ColumnList.Count; i++)
            {
                int index = h + i;

                // The style comes from the column's IsNullable flag and is used for both the new
                // cell and its whole column.
                ICellStyle cellStyle = ExcelHelper.CreateCellStyle(workbook, ColumnList[i].IsNullable);
                ICell cell = firstrow.CreateCell(index); cell.CellStyle = cellStyle; cell.SetCellType(CellType.String);
                // Existing captions from the insert point on are shifted one column to the right,
                // then the caption goes to list position InsertIndex + i.
                for (int j = firstrow.LastCellNum - 1; j > InsertIndex + i; j--)
                {
                    // Example: five cells A–E, InsertIndex 3 and one new column X. The new cell
                    // makes six, j runs 5 then 4 copying E and D one place right, and position 3
                    // gets X, giving A B C X D E.
                    firstrow.Cells[j].SetCellValue(firstrow.Cells[j - 1].StringCellValue);
                }
                firstrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DisplayName);

                // The column style goes to the new column at index, not to the column where the
                // caption ends up. The shift moves only caption text, not cell styles.
                ExcelHelper.ApplyColumnStyle(sheet, index, cellStyle);
            }
        }
        /// <summary>
        /// Looks up columns by caption text in headrow, which PacketExcel fills with sheet row 1.
        /// It passes three fixed captions' indexes to ExcelHelper.RedData, then attaches fixed
        /// option lists as dropdowns with ExcelHelper.DropDownBoxData. Some lists are added only
        /// when their UserConfigSetting flag is on.
        /// </summary>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            string[] firstrows = new string[] { "产成品信息", "生产类型", "产成品数量"};
            int rowindex = 0;

            foreach (string row in firstrows)
            {
                // FindIndex returns a position in the row's cell list, or -1 when the caption is
                // absent. That value is passed on without a check.
                rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == row); ;//找出下标
                ExcelHelper.RedData(workbook, sheet, rowindex);
            }
            // This caption is looked up again because rowindex still holds the index of the last
            // caption from the loop.
            rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产类型");
            string[] listtext = new string[] { "正常", "工序加工", "返工" };
            ExcelHelper.DropDownBoxData(sheet, rowindex, listtext);

            // This dropdown is added only when AllowSelfMadeQC is set.
            if (UserConfigSetting.AllowSelfMadeQC)
            {
                rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                listtext = new string[] { "不启用", "全检", "抽检", "免检" };
                ExcelHelper.DropDownBoxData(sheet, rowindex, listtext);
            }

            // These three dropdowns depend on allowprocessfunction, the same flag that changes the
            // header layout in AddMergedRegion and AddMergedDetailRegion.
            if (UserConfigSetting.allowprocessfunction) 
            {
                rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
                listtext = new string[] { "严格工序流程", "非严格工序流程" };
                ExcelHelper.DropDownBoxData(sheet, rowindex, listtext);

                rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
                listtext = new string[] { "计件", "计时" };
                ExcelHelper.DropDownBoxData(sheet, rowindex, listtext);

                rowindex = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
                listtext = new string[] { "是" };
                ExcelHelper.DropDownBoxData(sheet, rowindex, listtext);
            }
        }
        /// <summary>
        /// Rebuilds the merged group spans in firstrow, sheet row 0, from caption positions in
        /// headrow, sheet row 1. Each group starts at its first caption's column and ends one
        /// column before the next group starts.
        /// </summary>
        public static void AddMergedRegion(ISheet sheet ,IRow headrow, IRow firstrow)
        {
            int productIndex;
            int materialIndex;
            int lastindex;//最后列的下标

            //移除所有合并单元格
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the remaining indexes valid as each
                // region is dropped.
                sheet.RemoveMergedRegion(i);
            }
            // Example with captions in columns 0–9, productIndex 4, materialIndex 7 and the flag
            // off: the merges are A–D, E–G and H–J.
            productIndex  = headrow.Cells.FindIndex(s => s.StringCellValue == "表体车间信息");
            materialIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
            lastindex = headrow.LastCellNum;
            // With process functions on, the material group starts at a different caption, and a
            // fourth group runs from lastindex to the end of the row.
            if (UserConfigSetting.allowprocessfunction)
            {
                materialIndex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                lastindex = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
            }
            //合并第一行
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, productIndex - 1));
            // Each group's title goes into the top-row cell at the group's first column. The first
            // group's title cell at column 0 is left as it is.
            firstrow.GetCell(productIndex).SetCellValue("产成品");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, productIndex, materialIndex - 1));
            firstrow.GetCell(materialIndex).SetCellValue("物料");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0, materialIndex, lastindex - 1));
            if (UserConfigSetting.allowprocessfunction)
            {
                firstrow.GetCell(lastindex).SetCellValue("工序");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, lastindex , headrow.LastCellNum - 1));
            }
            
        }

        /// <summary>
        /// Follows the same open, check and write flow as PacketExcel, but reads only row 0 and
        /// passes it to ExcelCreateDetailCell.
        /// </summary>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            ResultOutput result = new ResultOutput();
            try
            {
                if (!System.IO.File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                int excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;

                using (System.IO.FileStream fs = System.IO.File.Open(sourceFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fs);

                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // In this layout, row 0 holds the captions.
                    IRow firstrow = sheet.GetRow(0);

                    ExcelCreateDetailCell(sheet, workbook, firstrow, definelist);
                }

                using (System.IO.FileStream fs = System.IO.File.Create(newFilePath))
                {
                    workbook.Write(fs, false);
                    fs.Close();
                }

                //释放资源
                workbook = null;

                result.ResultData = newFilePath;
                return result;
            }
            catch (System.Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// Inserts the user-defined columns whose DetailPart is Material directly after a fixed
        /// caption in firstrow. It does this through AddUseDefine with no name prefix.
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow firstrow, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definelist)
        {
            string[] materials = new string[] { };
            string[] procedures = new string[] { };

            //输出自定义表身物料列
            int outputindex = firstrow.Cells.FindIndex(s => s.StringCellValue == "序列号备注2");
            List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> definematerialList = definelist.Where(s => s.DetailPart == TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.DetailPart.Material).ToList();
            // If the caption is missing, FindIndex gives -1, so the insert point becomes 0 and the
            // columns go to the front.
            AddUseDefine( workbook, definematerialList, firstrow, outputindex+1, "");

        }
        /// <summary>
        /// Works like AddMergedRegion but picks one of four layouts from IsMaterial and
        /// IsProcedure. IsProcedure counts only when allowprocessfunction is on.
        /// </summary>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow,bool IsMaterial,bool IsProcedure)
        {
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                sheet.RemoveMergedRegion(i);
            }
            IsProcedure = IsProcedure && UserConfigSetting.allowprocessfunction;
            if (IsMaterial && IsProcedure)
            {
                int index1 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");//找出下标
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, index1 - 1));//从A1合并
                firstrow.GetCell(index1).SetCellValue("物料");

                int index2 = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, index1, index2 - 1));
                firstrow.GetCell(index2).SetCellValue("工序");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, index2, headrow.LastCellNum - 1));
            }
            else if (IsMaterial && !IsProcedure)
            {
                int index1 = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");//找出下标
                // With process functions off, the material group starts at a different caption.
                if (!UserConfigSetting.allowprocessfunction) 
                {
                    index1= headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, index1 - 1));//从A1合并
                firstrow.GetCell(index1).SetCellValue("物料");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, index1, headrow.LastCellNum - 1));
            }
            else if (!IsMaterial && IsProcedure)
            {

                int index2 = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, index2 - 1));
                firstrow.GetCell(index2).SetCellValue("工序");

                sheet.AddMergedRegion(new CellRangeAddress(0, 0, index2, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither part present, a single merge spans the whole top row.
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }
        }
        /// <summary>
        /// Adds DataField captions as new columns, each with a styled cell in headrow and an empty
        /// cell in firstrow. With IsLastOne the captions stay at the end in order. Otherwise they
        /// are shifted into list position InsertIndex + i, as in AddUseDefine.
        /// </summary>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow,int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            if (DataField.Length == 0)
            {
                return;
            }
            // Read once before the loop, so the new cells take consecutive columns from here even
            // as LastCellNum grows.
            int lastindex = headrow.LastCellNum;

            for (int i = 0; i < DataField.Length; i++)
            {
                ICell cell = headrow.CreateCell(lastindex + i); cell.CellStyle = cellStyle; cell.SetCellType(CellType.String);
                ICell celltop = firstrow.CreateCell(lastindex + i); celltop.CellStyle = cellStyle; celltop.SetCellType(CellType.String);
                celltop.SetCellValue("");
                if (IsLastOne)
                {
                    cell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    // headrow.LastCellNum already counts the cell just created, so every caption
                    // from InsertIndex + i onward moves one place right.
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
            }
        }
        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
        {
            throw new System.NotSupportedException();
        }

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn> defineList)
        {
        }
    }
}
