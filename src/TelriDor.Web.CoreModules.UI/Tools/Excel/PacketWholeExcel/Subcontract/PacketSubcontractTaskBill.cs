/*
 * Builds the Excel import templates for a subcontract task bill. It loads sheet 0 of a template
 * workbook, inserts extra header columns and writes the result to a new file. Row 1 holds field
 * names and row 0 holds group labels. The inserters add cells to the end of both rows, then either
 * shift the names right to open a slot or write straight into the new cell. Later steps find
 * columns by label, so column insertion must come first, then red marks and dropdowns, then the
 * row-0 merges. UserConfigSetting.AllowSubcontractQC decides whether the quality-check columns and
 * their dropdown appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using TelriDor;
using TelriDor.Web.Config;
using Galbenia.Dependency;
using NPOI.SS.Formula;
using NPOI.SS.Formula.Functions;
using NPOI.SS.UserModel;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Subcontract
{
    /// <summary>
    /// Holds two entry points, one for the summary layout and one for the detail layout, plus the
    /// static helpers they call in a fixed order.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_TASKBILL_VCHTYPE_PacketExcel")]
    public class PacketSubcontractTaskBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        /// <summary>
        /// 表头
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="definelist"></param>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // On failure Code is set to "ERROR" with a message. On success this method only sets
            // ResultData to the output path, so callers should check Code first.
            var result = new ResultOutput();

            // Exceptions from reading, inserting, merging or writing are caught and returned
            // through Msg rather than thrown.
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }

                int excelType = GetExcelType(sourceFilePath); //区别是2003还是2007

                IWorkbook workbook = null;
                // The source stream is disposed at the end of this block, and the workbook object
                // built from it is what gets written to the new file below.
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fileStream);   // 导入excel（.xls组件或者.xlsx组件）,第一步
                    //读取sheet
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        // Returning inside the using block still disposes the source stream.
                        return result;
                    }
                    IRow headrow = sheet.GetRow(0); // 获取Excel的表头
                    IRow firstrow = sheet.GetRow(1); // 获取Excel的第一行
                    // The rows are passed crosswise. Row 1 goes into the parameter named headrow
                    // and row 0 into firstrow, so in every helper "headrow" is the field-name row
                    // and "firstrow" is the group-label row above it.
                    ExcelCreateCell(sheet, workbook, firstrow, headrow, definelist);  ////创建Excel的表头

                    //数据处理
                    ProcessData(workbook, sheet, firstrow);

                    //合并表头
                    AddMergedRegion(sheet, firstrow, headrow);

                }


                //创建新Excel
                using (FileStream newfileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    // FileMode.Create replaces any existing file at newFilePath.
                    workbook.Write(newfileStream);
                    newfileStream.Close();
                }
                workbook = null;
                //返回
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
        /// 创建Excel表头
        /// </summary>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            // 单元格样式
            ICellStyle celldefaultstyle = workbook.CreateCellStyle();

            // 设置粗体格式
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";

            // One style is created per call and shared by every cell the inserters add, rather
            // than one style per cell.
            celldefaultstyle.SetFont(font); //样式添加字体
            celldefaultstyle.Alignment = HorizontalAlignment.Center;  //水平居中
            celldefaultstyle.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            //表头 
            int addAfterColumnNumber = 0;
            #region 单头
            // FindIndex searches the Cells list by position. If the label is missing it returns
            // -1, and the +1 below turns that into insert position 0.
            addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            // 插表头的字段 



            List<UdColumn> listheaduserdefine = definelist.Where(s => s.DetailPart == 0).ToList();
            // Header custom fields (DetailPart 0) go right after 摘要 with no prefix.
            AddUseDefine(celldefaultstyle, listheaduserdefine, headrow, firstrow, addAfterColumnNumber + 1, "", false);

            // 客户信息 is looked up only after the previous insert, so its index reflects the already
            // shifted row.
            if (UserConfigSetting.AllowSubcontractQC)
            {
                string[] HeadDataField = { "质检方式", "抽检比率（%）" };
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "客户信息");
                AddField(celldefaultstyle, HeadDataField, headrow, firstrow, addAfterColumnNumber + 1, "", false);
            }
            #endregion
            #region 产成品
            // Product custom fields get the 产成品 prefix, so a DefaultName "X" becomes the header
            // "产成品X".
            addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品备注");
            // 插表头的字段 

            List<UdColumn> listproductuserdefine = definelist.Where(s => s.DetailPart == 1).ToList();
            AddUseDefine(celldefaultstyle, listproductuserdefine, headrow, firstrow, addAfterColumnNumber + 1, "产成品", false);
            #endregion
            #region 物料
            addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "物料备注");
            List<UdColumn> listmaterialuserdefine = definelist.Where(s => s.DetailPart == 2).ToList();
            // IsLastOne is true here, so the 物料备注 position is not used and material custom columns
            // are appended at the very end of the row.
            AddUseDefine(celldefaultstyle, listmaterialuserdefine, headrow, firstrow, addAfterColumnNumber + 1, "物料", true);

            #endregion

        }

        /// <summary>
        /// 根据自定义字段插入列
        /// </summary>
        /// <param name="cellStyle"></param>
        /// <param name="ColumnList"></param>
        /// <param name="headrow"></param>
        /// <param name="InsertIndex">插入列的位置</param>
        /// <param name="IsLastOne">插入的位置是否末尾</param>
        public static void AddUseDefine(ICellStyle cellStyle, List<UdColumn> ColumnList, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // An empty list leaves both rows untouched.
            if (ColumnList.Count <= 0)
            {
                return;
            }

            // LastCellNum is one past the last cell index. With cells 0–9 it is 10, so the first
            // new cell is created at column 10.
            var maxCount = headrow.LastCellNum; // 获取当前行最大的单元格数

            for (int i = 0; i < ColumnList.Count; i++)
            {
                var headcell = headrow.CreateCell(maxCount + i);
                headcell.CellStyle = cellStyle;
                headcell.SetCellType(CellType.String);

                // The group row gets a blank string cell at the same column so both rows grow
                // together. Its existing labels are not shifted.
                var firstcell = firstrow.CreateCell(maxCount + i);
                firstcell.CellStyle = cellStyle;
                firstcell.SetCellType(CellType.String);

                firstcell.SetCellValue("");
                // In append mode the name goes straight into the new cell and InsertIndex is
                // ignored.
                if (IsLastOne)
                {
                    headcell.SetCellValue(Name + ColumnList[i].DefaultName);

                }
                else
                {
                    // In insert mode the row has just grown by one, so values from InsertIndex+i
                    // onward move one place right and the freed slot takes the name. Trace: names
                    // [A, 摘要, B, C], InsertIndex 2, one column X. Cell 4 is created, j=4 copies C,
                    // j=3 copies B, and slot 2 gets X, giving [A, 摘要, X, B, C]. Adding i keeps
                    // several columns in list order.
                    for(var j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        // Cells is indexed by list position, which matches the column number only
                        // when the row has a cell at every column from 0. Only string values move;
                        // each cell keeps its own style.
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                        
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DefaultName);

                }
            }
        }

        /// <summary>
        /// 数据处理 
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            int addAfterColumnNumber = 0;
            #region 红标字段处理

            // Each label is looked up in the field-name row after all insertions, and its column
            // index is passed to ExcelHelper.RedData. A missing label passes -1.
            String[] redData = new string[]
            {
                "产成品信息",
                "加工类型",
                "产成品数量",

            };

            foreach (string item in redData)
            {
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == item);
                ExcelHelper.RedData(workbook, sheet, addAfterColumnNumber);
            }
            #endregion

            #region 下拉字段处理

            // 加工类型 gets a dropdown of the three values listed below.
            addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "加工类型");
            string[] ddData = new string[]
            {
                "正常",
                "工序加工",
                "返工",
            };

            ExcelHelper.DropDownBoxData(sheet, addAfterColumnNumber, ddData);

            // 质检方式 exists only when ExcelCreateCell inserted it under this same setting, so the
            // two checks must stay in step.
            if(UserConfigSetting.AllowSubcontractQC)
            {
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                ddData = new string[]
               {
                "不启用",
                "全检",
                "抽检",
                "免检"
               };

                ExcelHelper.DropDownBoxData(sheet, addAfterColumnNumber, ddData);
            }
            #endregion

        }

        /// <summary>
        /// 合并表头
        /// </summary>
        public static void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            int endColunm;
            int startColunm;
            // Deleting from the highest index down keeps the indexes of the regions still to be
            // removed valid.
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--) //移除已经合并的（不知道原因，导出会抛异常）
            {
                sheet.RemoveMergedRegion(i);
            }

            //执行合并
            endColunm = headrow.Cells.FindIndex(s => s.StringCellValue == "表体委外加工单位信息");
            // endColunm is where the product block starts and startColunm is where the material
            // block starts. Both are positions in the field-name row.
            startColunm = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");

                // Row 0 is split into three merged bands: header 0..endColunm-1, product
                // endColunm..startColunm-1 and material startColunm..last. With labels at 10 and
                // 20 and LastCellNum 30, the bands are 0–9, 10–19 and 20–29.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, endColunm - 1));
                // A merged region shows its top-left cell, so each label is written at its band's
                // first column. This needs an existing row-0 cell there.
                firstrow.GetCell(endColunm).SetCellValue("产成品");

                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, endColunm, startColunm - 1));
                firstrow.GetCell(startColunm).SetCellValue("物料");

                // The material band runs to the last cell, so it covers the custom material
                // columns appended earlier.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, startColunm, headrow.LastCellNum - 1));

            return;
        }

        #region 详细
        /// <summary>
        /// 表头
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="IsMaterial"></param>
        /// <param name="IsProcedure"></param>
        /// <param name="definelist"></param>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Follows the same open, insert, merge and write sequence and error handling as
            // PacketExcel, but with no separate data step. The QC dropdown is added inside
            // ExcelCreateDetailCell instead.
            var result = new ResultOutput();

            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }

                int excelType = GetExcelType(sourceFilePath); //区别是2003还是2007

                IWorkbook workbook = null;
                using (FileStream fileStream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, fileStream);   // 导入excel（.xls组件或者.xlsx组件）,第一步
                    //读取sheet
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }
                    IRow headrow = sheet.GetRow(0); // 获取Excel的表头
                    IRow firstrow = sheet.GetRow(1); // 获取Excel的第一行
                    // As in PacketExcel, row 1 is passed as headrow and row 0 as firstrow.
                    ExcelCreateDetailCell(sheet, workbook, firstrow, headrow, definelist, IsMaterial, IsProcedure);  ////创建Excel的表头

                    //合并表头
                    AddMergedDetailRegion(sheet, firstrow, headrow, IsMaterial, IsProcedure);

                }


                //创建新Excel
                using (FileStream newfileStream = new FileStream(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(newfileStream);
                    newfileStream.Close();
                }
                workbook = null;
                //返回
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
        /// 创建Excel表头
        /// </summary>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist, bool IsMaterial, bool IsProcedure)
        {
            // 单元格样式
            ICellStyle celldefaultstyle = workbook.CreateCellStyle();

            // 设置粗体格式
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";

            celldefaultstyle.SetFont(font); //样式添加字体
            celldefaultstyle.Alignment = HorizontalAlignment.Center;  //水平居中
            celldefaultstyle.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            //表头 
            int addAfterColumnNumber = 0;

            #region 产成品
            addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品备注");
            // 插表头的字段 

            List<UdColumn> listproductuserdefine = definelist.Where(s => s.DetailPart == 1).ToList();
            // Product custom fields go after 产成品备注 with the 产成品 prefix, shifting the later names
            // right.
            AddUseDefine(celldefaultstyle, listproductuserdefine, headrow, firstrow, addAfterColumnNumber + 1, "产成品", false);

            if (UserConfigSetting.AllowSubcontractQC)
            {
                string[] HeadDataField = { "质检方式", "抽检比率（%）" };
                // 产成品数量 is looked up after the product insert, so the QC columns land at its
                // current position plus one.
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品数量");
                AddField(celldefaultstyle, HeadDataField, headrow, firstrow, addAfterColumnNumber + 1, "", false);
            }
            #endregion

            #region 下拉字段处理
            // The dropdown must come after the QC insert above, because 质检方式 is found by its
            // label.
            if (UserConfigSetting.AllowSubcontractQC)
            {
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                string[] ddData = new string[]
               {
                "不启用",
                "全检",
                "抽检",
                "免检"
               };

                ExcelHelper.DropDownBoxData(sheet, addAfterColumnNumber, ddData);
            }
            #endregion
            #region 物料
            // With IsMaterial, the whole material block is appended at the end: first the ten
            // fixed labels in the listed order, then the material custom fields. InsertIndex has
            // no effect in either call.
            if (IsMaterial)
            {
                string[] fields = {
                    "物料信息",
                    "出库仓库信息",
                    "货位信息",
                    "物料自由项",
                    "物料生产日期",
                    "物料效期至",
                    "物料批号",
                    "物料计量单位信息",
                    "物料数量",
                    "物料备注",
                };

                AddField(celldefaultstyle, fields, headrow, firstrow, addAfterColumnNumber + 1, "", true);
                // 物料备注 is looked up only to build InsertIndex for the next call, which appends
                // anyway.
                addAfterColumnNumber = headrow.Cells.FindIndex(s => s.StringCellValue == fields[fields.Length-1]);

                //*****物料自定义字段****
                List<UdColumn> listmaterialuserdefine = definelist.Where(s => s.DetailPart == 2).ToList();
                AddUseDefine(celldefaultstyle, listmaterialuserdefine, headrow, firstrow, addAfterColumnNumber + 1, "物料", true);
            }
            #endregion

        }

        /// <summary>
        /// 合并表头
        /// </summary>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            int materialstartColunm;
            for (var i = sheet.NumMergedRegions - 1; i >= 0; i--) //移除已经合并的（不知道原因，导出会抛异常）
            {
                sheet.RemoveMergedRegion(i);
            }

            if (IsMaterial)
            {
                // With material columns, row 0 gets two bands, 0..物料信息-1 and 物料信息..last, and the
                // second is labelled 物料 at its first cell.
                materialstartColunm = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");

                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, materialstartColunm-1));
                firstrow.GetCell(materialstartColunm).SetCellValue("物料");

                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, materialstartColunm, headrow.LastCellNum - 1));
            }
            else
            {
                // Without material columns, one band spans the whole of row 0.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }



            return;
        }

        /// <summary>
        /// 根据字段插入列
        /// </summary>
        /// <param name="cellStyle"></param>
        /// <param name="DataField"></param>
        /// <param name="headrow"></param>
        /// <param name="InsertIndex">插入列的位置</param>
        /// <param name="IsLastOne">插入的位置是否末尾</param>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // Uses the same append-or-shift algorithm as AddUseDefine, but takes names from plain
            // strings. An empty array adds nothing.
            if (DataField.Length == 0)
            {
                return;
            }

            var maxCount = headrow.LastCellNum; // 获取当前行最大的单元格数

            for (int i = 0; i < DataField.Length; i++)
            {
                var headcell = headrow.CreateCell(maxCount + i);
                headcell.CellStyle = cellStyle;
                headcell.SetCellType(CellType.String);

                var firstcell = firstrow.CreateCell(maxCount + i);
                firstcell.CellStyle = cellStyle;
                firstcell.SetCellType(CellType.String);

                firstcell.SetCellValue("");
                if (IsLastOne)
                {
                    headcell.SetCellValue(Name + DataField[i]);

                }
                else
                {
                    // Example: inserting the two QC fields after 产成品数量 at 5 puts 质检方式 at 6 and
                    // 抽检比率（%） at 7, and the names that were at 6 onward end up two places to the
                    // right.
                    for (var j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
               
            }
        }

        #endregion
    }
}
