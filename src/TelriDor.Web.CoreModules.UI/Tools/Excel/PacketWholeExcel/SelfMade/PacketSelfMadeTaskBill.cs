/*
 * Builds Excel import templates for a self-made task bill. It loads an existing workbook, rewrites
 * the two header rows of its first sheet and saves the result to a new path. PacketExcel and
 * PacketDetailExcel follow one pattern: read sheet 0, add field columns to row 1 through AddField
 * and AddUseDefine, pass columns to the helper calls RedData and DropDownBoxData, then clear and
 * rebuild the merged group captions in row 0. Both entry points pass row 1 into the parameter
 * named headrow and row 0 into the one named firstrow, so inside the helpers headrow is the
 * field-name row and firstrow is the caption row. The columns that appear depend on
 * UserConfigSetting.allowprocessfunction and UserConfigSetting.AllowSelfMadeQC, and for the detail
 * template also on IsMaterial and IsProcedure. The merge step must run after the columns exist,
 * because it finds group boundaries by searching for field names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.Dependency;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using NPOI.SS.UserModel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.SelfMade
{
    /// <summary>
    /// 任务单
    /// </summary>
    [IocServiceNamed("SELFMADE_TASKBILL_VCHTYPE_PacketExcel")]
    public class PacketSelfMadeTaskBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
        #region Step2:表单设计格式处理
        /// <summary>
        /// 处理主表单
        /// </summary>
        /// <param name="sourceFilePath">EXCEL文件原始路径</param>
        /// <param name="definelist">自定义项</param>
        /// <param name="newFilePath">新生成的EXCEL文件存储路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // Errors are reported through Code and Msg rather than thrown. On success Code is left
            // as ResultOutput initialises it, and ResultData carries newFilePath.
            var result = new ResultOutput();
            try
            {
                // A missing source file returns early, before any workbook is created.
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var excelType = GetExcelType(sourceFilePath);
                IWorkbook workbook = null;
                using (FileStream stream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, stream);//文档
                    ISheet sheet = null;//工作薄
                    // Only the first sheet is changed; any other sheets are written back as
                    // loaded.
                    sheet = workbook.GetSheetAt(0);//默认第一个工作薄
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 holds the group captions that later become merged cells, and row 1
                    // holds one field name per column, which is the row every FindIndex lookup
                    // searches.
                    IRow headrow = sheet.GetRow(0);//标题头
                    IRow firstrow = sheet.GetRow(1);//标题头下的第一行
                    // The arguments are given as (row 1, row 0) against parameters named (headrow,
                    // firstrow), so new field names land in row 1 and their blank companion cells
                    // in row 0.
                    ExcelCreateCell(sheet, workbook, firstrow, headrow, definelist);//创建Cell
                    // Runs after ExcelCreateCell because it looks up columns such as 质检方式 and
                    // 工序流程管理, which ExcelCreateCell has just appended.
                    ProcessData(workbook, sheet, firstrow);//表单录入处理
                    // Must come last: group boundaries are found by field names, including the
                    // ones added above.
                    AddMergedRegion(sheet, firstrow, headrow);//合并行
                }
                // The workbook is written to newFilePath after the source stream is disposed;
                // FileMode.Create replaces any existing file at that path.
                using (FileStream stream = File.Open(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                    stream.Close();
                }
                workbook = null;
                result.ResultData = newFilePath;
                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception, including one thrown by the header lookups, becomes an ERROR
                // result carrying the exception message.
                result.Code = "ERROR";
                result.Msg = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// 创建Cell
        /// </summary>
        /// <param name="sheet">工作簿</param>
        /// <param name="workbook">文档</param>
        /// <param name="firstrow">第一行</param>
        /// <param name="headrow">首行</param>
        /// <param name="definelist">自定义项</param>
        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist)
        {
            //创建样式  
            ICellStyle style = workbook.CreateCellStyle();
            //创建字体
            IFont font = workbook.CreateFont();
            // One bold, centred style is shared by every header cell this method creates.
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            style.SetFont(font);
            //第一行样式
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;



            // FindIndex returns a position in the row's cell list, and that position is used as a
            // column index, so the field row is expected to have no empty gaps. If 摘要 is missing
            // the result is -1, and the insert position becomes column 0. Reading StringCellValue
            // on a numeric header cell throws, which PacketExcel turns into an ERROR result.
            int usearaestart = headrow.Cells.FindIndex(s => s.StringCellValue == "摘要");
            #region 表体信息
            // Custom columns with DetailPart 0 are inserted directly after 摘要, in list order and
            // without a prefix. This is the only insertion that lands among the template's
            // existing columns.
            var UdList = definelist.Where(s => s.DetailPart == 0).ToList();
            AddUseDefine(style, UdList, headrow, firstrow, usearaestart + 1);
            string[] dates;
            // With process management on, 工序流程管理 is appended before the finished-product fields,
            // so it sits between the template columns and them.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                //工序流程管理
                dates = new string[] { "工序流程管理" };
                // IsLastOne true means the names are appended at the end of the row, and the
                // InsertIndex argument is then ignored.
                AddField(style, dates, headrow, firstrow, usearaestart + 1, "", true);
            }
            // With QC enabled the finished-product block has 11 fields. Without it, 质检方式 and
            // 抽检比率（%） are dropped, leaving 9, and ProcessData checks the same setting before
            // looking up 质检方式.
            dates = new string[] { "产成品自由项", "产成品批号", "产成品数量", "产成品负责人信息", "客户信息", "质检方式", "抽检比率（%）", "计划开工日期", "计划完工日期", "计划耗用工时(天)", "产成品备注" };

            if (!TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC)
            {
                dates = new string[] { "产成品自由项", "产成品批号", "产成品数量", "产成品负责人信息", "客户信息", "计划开工日期", "计划完工日期", "计划耗用工时(天)", "产成品备注" };
            }

            AddField(style, dates, headrow, firstrow, usearaestart + 1, "", true);
            #endregion
            #region 产成品
            // 产成品备注 was just appended as the last column, so inserting the DetailPart 1 columns
            // after it amounts to appending them, each name prefixed with 产成品.
            usearaestart = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品备注");
            var UdList1 = definelist.Where(s => s.DetailPart == 1).ToList();
            AddUseDefine(style, UdList1, headrow, firstrow, usearaestart + 1, "产成品");
            #endregion
            #region 物料
            // usearaestart still points at 产成品备注 here, but every AddField call below appends, so
            // that index has no effect.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                dates = new string[] { "物料加工工序信息" };
                AddField(style, dates, headrow, firstrow, usearaestart + 1, "", true);
            }
            dates = new string[] { "物料信息", "出库仓库信息", "货位信息", "物料车间信息", "物料自由项", "物料生产日期", "物料效期至", "物料批号", "物料计量单位信息", "物料数量", "物料备注" };
            AddField(style, dates, headrow, firstrow, usearaestart + 1, "", true);
            // Re-anchored on 物料备注 so that DetailPart 2 columns, prefixed with 物料, go right after
            // the material fields; since 物料备注 is last again, inserting equals appending.
            usearaestart = headrow.Cells.FindIndex(s => s.StringCellValue == "物料备注");

            var UdList2 = definelist.Where(s => s.DetailPart == 2).ToList();
            AddUseDefine(style, UdList2, headrow, firstrow, usearaestart + 1, "物料");
            #endregion
            #region 工序
            // The process block is built only when process management is on. Its custom columns
            // come from DetailPart 4 and are appended with the 工序 prefix.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {

                dates = new string[] { "加工工序信息", "下一道工序信息", "工作组信息", "工序车间信息", "计划开工时间", "计划完工时间", "计价方式", "单位工时工资", "基本单位工资", "允许超额移交", "工序负责人信息", "设备名称", "备注" };
                AddField(style, dates, headrow, firstrow, usearaestart + 1, "", true);

                // Matches the first cell whose text is exactly 备注, not 产成品备注 or 物料备注.
                usearaestart = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");

                var UdList3 = definelist.Where(s => s.DetailPart == 4).ToList();
                AddUseDefine(style, UdList3, headrow, firstrow, usearaestart + 1, "工序", true);
            }

            #endregion
        }

        /// <summary>
        /// 添加自定义项
        /// </summary>
        /// <param name="cellStyle"></param>
        /// <param name="ColumnList"></param>

        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="InsertIndex"></param>
        public static void AddUseDefine(ICellStyle cellStyle, List<UdColumn> ColumnList, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // An empty list adds nothing, so no blank cells are created.
            if (ColumnList.Count <= 0)
            {
                return;
            }
            // LastCellNum is one past the last cell's column index, so new cells start at the
            // first free column: if the last cell is in column 9, the first new cell goes in
            // column 10.
            int lastnum = headrow.LastCellNum;
            for (int i = 0; i < ColumnList.Count; i++)
            {
                // Each pass grows both rows by one cell at the same column, keeping the caption
                // row as wide as the field row so the merge methods can later write labels into
                // it.
                ICell Hcell = headrow.CreateCell(lastnum + i);//标题头部
                Hcell.CellStyle = cellStyle;
                Hcell.SetCellType(CellType.String);
                ICell hcell = firstrow.CreateCell(lastnum + i);//标题头部下一行
                hcell.CellStyle = cellStyle;
                hcell.SetCellType(CellType.String);
                // Only the field row gets a name; the caption-row cell stays blank.
                hcell.SetCellValue("");
                // In append mode the freshly created last cell takes the name and nothing shifts.
                if (IsLastOne)
                {
                    Hcell.SetCellValue(Name + ColumnList[i].DefaultName);
                    continue;
                }
                //倒推移动后的位置始终排在后面的是增加的数据
                //要让其顺序填充正确
                for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                {
                    // Shifts only the text of field-row cells one column right, from the end down
                    // to InsertIndex + i + 1, freeing InsertIndex + i; styles, the caption row and
                    // lower rows are not moved. Example: with fields [A, B, C], InsertIndex 1 and
                    // one item X, a cell is added at column 3, then 3 gets C, 2 gets B and 1 gets
                    // X, giving [A, X, B, C].
                    headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                }
                // Writing at InsertIndex + i keeps several inserted items in list order: inserting
                // X and Y into [A, B, C] at InsertIndex 1 puts Y at column 2, giving [A, X, Y, B,
                // C].
                headrow.Cells[InsertIndex + i].SetCellValue(Name + ColumnList[i].DefaultName);
            }
        }
           
        /// <summary>
        /// 单据录入处理
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="sheet"></param>
        /// <param name="headrow"></param>
        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow headrow)
        {
            // 产成品信息 and 生产类型 are not added by this class, so they must already be in the
            // template's field row, while ExcelCreateCell adds 产成品数量. Each position found, or -1
            // when the name is missing, is passed to RedData.
            string[] dates = new string[] { "产成品信息", "生产类型", "产成品数量" };
            int columindex = 0;
            foreach (var item in dates)
            {
                columindex = headrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, columindex);
            }
            //生产类型
            columindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产类型");
            // The 生产类型 index is looked up again here because the loop's last value belonged to
            // 产成品数量.
            dates = new string[] { "正常", "工序加工", "返工" };
            DropDownBoxData(sheet, columindex, dates);
            // 质检方式 exists only when AllowSelfMadeQC caused it to be added, so the lookup is
            // guarded by the same setting.
            if (TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC)
            {
                columindex = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                dates = new string[] { "不启用", "全检", "抽检", "免检" };
                DropDownBoxData(sheet, columindex, dates);
            }
            // These three columns are appended by ExcelCreateCell only under process management,
            // so they get the same guard.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                //工序流程管理
                columindex = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
                dates = new string[] { "严格工序流程", "非严格工序流程" };
                DropDownBoxData(sheet, columindex, dates);
                //计价方式
                columindex = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
                dates = new string[] { "计件", "计时" };
                DropDownBoxData(sheet, columindex, dates);
                //允许超额移交
                columindex = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
                // 允许超额移交 is given a single option, 是.
                dates = new string[] { "是" };
                DropDownBoxData(sheet, columindex, dates);
            }
        }
        /// <summary>
        /// 添加合并
        /// </summary>
        /// <param name="sheet">sheet</param>
        /// <param name="headrow">标题行</param>
        /// <param name="firstrow">第二行</param>
        public static void AddMergedRegion(ISheet sheet, IRow headrow, IRow firstrow)
        {
            // Existing merges are removed from the highest index down, so each removal does not
            // renumber the regions still to be removed.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)//删除原来的合并信息
            {
                sheet.RemoveMergedRegion(i);
            }
            //产成品
            int maindownindex = headrow.Cells.FindIndex(s => s.StringCellValue == "表体车间信息");
            // 表体车间信息 comes from the template and marks where the 产成品 group starts. Everything left
            // of it forms the first group, whose caption is whatever row 0 already holds in column
            // 0.
            int materialindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
            int lastnum = headrow.LastCellNum;
            // With process management the material group starts at 物料加工工序信息 and the process group
            // at 加工工序信息. Without it the material group starts at 物料信息 and runs to the last column.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                materialindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                lastnum = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
            }
            //产成品
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, maindownindex - 1));
            // A merged region displays its top-left cell, so each label is written into the first
            // column of the range it names; here firstrow is sheet row 0, and that cell must
            // already exist for GetCell to return it.
            firstrow.GetCell(maindownindex).SetCellValue("产成品");
            //物料
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, maindownindex, materialindex - 1));
            // Example without process management: with 表体车间信息 at column 12 and 物料信息 at 30, row 0
            // is merged over 0–11 and 12–29 (labelled 产成品), and 物料 heads the range from 30 to the
            // last column.
            firstrow.GetCell(materialindex).SetCellValue("物料");
            //工序
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, materialindex, lastnum - 1));
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                // Only under process management is there a fourth range, from 加工工序信息 to the last
                // column, labelled 工序.
                firstrow.GetCell(lastnum).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, lastnum, headrow.LastCellNum - 1));
            }
        }
        #endregion
        #region Step4:表体EXECL处理
        /// <summary>
        /// 任务单的表体EXECL处理
        /// </summary>
        /// <param name="sourceFilePath">EXCEL文件原始路径</param>     
        /// <param name="IsMaterial">是否需要物料</param>     
        /// <param name="IsProcedure">是否需要工序</param>     
        /// <param name="definelist">自定义项</param>
        /// <param name="newFilePath">新生成的EXCEL文件存储路径</param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            // Same flow as PacketExcel, but it has no separate ProcessData step because
            // ExcelCreateDetailCell passes its own columns to RedData and DropDownBoxData, and the
            // merge layout depends on IsMaterial and IsProcedure.
            var result = new ResultOutput();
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
                using (FileStream stream = File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(excelType, stream);//文档
                    ISheet sheet = null;//工作薄
                    sheet = workbook.GetSheetAt(0);//默认第一个工作薄
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    IRow headrow = sheet.GetRow(0);//标题头
                    IRow firstrow = sheet.GetRow(1);//标题头下的第一行
                    // As in PacketExcel, row 1 is passed as headrow and row 0 as firstrow.
                    ExcelCreateDetailCell(sheet, workbook, firstrow, headrow, definelist, IsMaterial, IsProcedure);//创建Cell
                    AddMergedDetailRegion(sheet, firstrow, headrow, IsMaterial, IsProcedure);//合并行

                }
                // Written only after both header rows have been rebuilt.
                using (FileStream stream = File.Open(newFilePath, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                    stream.Close();
                }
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
        /// 创建Cell
        /// </summary>
        /// <param name="sheet">工作簿</param>
        /// <param name="workbook">文档</param>
        /// <param name="firstrow">第一行</param>
        /// <param name="headrow">首行</param>
        /// <param name="definelist">自定义项</param>
        /// <param name="IsMaterial">是否需要物料信息</param>
        /// <param name="IsProcedure">是否需要工序信息</param>
        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow headrow, IRow firstrow, List<UdColumn> definelist, bool IsMaterial, bool IsProcedure)
        {
            //创建样式  
            ICellStyle style = workbook.CreateCellStyle();
            //创建字体
            IFont font = workbook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.FontName = "宋体";
            style.SetFont(font);
            //第一行样式
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;

            // dates holds field names to add and dates1 holds drop-down options; both are
            // reassigned for each block.
            string[] dates = new string[] { };
            string[] dates1 = new string[] { };
            #region 产成品
            // 生产类型 must come from the template. startindex + 1 is passed only to AddField calls
            // that append, so those calls ignore it.
            int startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "生产类型");
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
            {
                //工序流程管理
                dates = new string[] { "工序流程管理" };
                AddField(style, dates, headrow, firstrow, startindex + 1, "", true);
                // The appended column is found again by name so its two-option list can be
                // attached at once.
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "工序流程管理");
                dates1 = new string[] { "严格工序流程", "非严格工序流程" };
                DropDownBoxData(sheet, startindex, dates1);
            }

            // Same finished-product block as the main template, except it uses 负责人信息 instead of
            // 产成品负责人信息. With QC off, two fields are dropped and 11 become 9.
            dates = new string[] { "产成品自由项", "产成品批号", "产成品数量", "负责人信息", "客户信息", "质检方式", "抽检比率（%）", "计划开工日期", "计划完工日期", "计划耗用工时(天)", "产成品备注" };
            if (!TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC)
            {
                dates = new string[] { "产成品自由项", "产成品批号", "产成品数量", "负责人信息", "客户信息", "计划开工日期", "计划完工日期", "计划耗用工时(天)", "产成品备注" };
            }
            AddField(style, dates, headrow, firstrow, startindex + 1, "", true);

            startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品数量");
            // Only 产成品数量 is passed to RedData here; 产成品信息 and 生产类型 are not, unlike in ProcessData.
            RedData(workbook, sheet, startindex);
            if (TelriDor.Web.Config.UserConfigSetting.AllowSelfMadeQC)
            {
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "质检方式");
                dates1 = new string[] { "不启用", "全检", "抽检", "免检" };
                DropDownBoxData(sheet, startindex, dates1);
            }

            // Inserting after the last column equals appending; DetailPart 1 columns get the 产成品
            // prefix.
            startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "产成品备注");
            var UdList2 = definelist.Where(s => s.DetailPart == 1).ToList();
            AddUseDefine(style, UdList2, headrow, firstrow, startindex + 1, "产成品");
            #endregion
            #region  物料
            // Material columns are added only when IsMaterial is set. Otherwise startindex stays
            // on 产成品备注, which the appending calls below ignore.
            if (IsMaterial)
            {
                if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
                {
                    dates = new string[] { "物料加工工序信息" };
                    AddField(style, dates, headrow, firstrow, startindex + 1, "", true);
                }
                dates = new string[] { "物料信息", "出库仓库信息", "货位信息", "物料车间信息", "物料自由项", "物料生产日期", "物料效期至", "物料批号", "物料计量单位信息", "物料数量", "物料备注" };
                AddField(style, dates, headrow, firstrow, startindex + 1, "", true);
                // DetailPart 2 custom columns are appended after 物料备注 with the 物料 prefix.
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料备注");
                var UdList6 = definelist.Where(s => s.DetailPart == 2).ToList();
                AddUseDefine(style, UdList6, headrow, firstrow, startindex + 1, "物料", true);
            }
            #endregion
            #region 工序信息
            // The non-short-circuit & on two bools gives the same result as &&: both process
            // management and IsProcedure are required.
            if (TelriDor.Web.Config.UserConfigSetting.allowprocessfunction & IsProcedure)
            {

                dates = new string[] { "加工工序信息", "下一道工序信息", "工作组信息", "工序车间信息", "计划开工时间", "计划完工时间", "计价方式", "单位工时工资", "基本单位工资", "允许超额移交", "工序负责人信息", "设备名称", "备注" };
                AddField(style, dates, headrow, firstrow, startindex + 1, "", true);
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "备注");
                var UdList5 = definelist.Where(s => s.DetailPart == 4).ToList();
                AddUseDefine(style, UdList5, headrow, firstrow, startindex + 1, "工序", true);

                //计价方式
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "计价方式");
                // Drop-downs are attached after the custom columns are appended; appending never
                // moves earlier columns, so the positions found for 计价方式 and 允许超额移交 stay valid.
                dates1 = new string[] { "计件", "计时" };
                DropDownBoxData(sheet, startindex, dates1);
                //允许超额移交
                startindex = headrow.Cells.FindIndex(s => s.StringCellValue == "允许超额移交");
                dates1 = new string[] { "是" };
                DropDownBoxData(sheet, startindex, dates1);
            }
            #endregion
        }
        /// <summary>
        /// 添加合并
        /// </summary>
        /// <param name="sheet">sheet</param>
        /// <param name="headrow">标题行</param>
        /// <param name="firstrow">第二行</param>
        public static void AddMergedDetailRegion(ISheet sheet, IRow headrow, IRow firstrow, bool IsMaterial, bool IsProcedure)
        {
            // Cleared from the highest index down, as in AddMergedRegion.
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)//删除原来的合并信息
            {
                sheet.RemoveMergedRegion(i);
            }
            // IsProcedure is narrowed to what ExcelCreateDetailCell actually built, because
            // process columns exist only when the setting is also on.
            IsProcedure = IsProcedure && TelriDor.Web.Config.UserConfigSetting.allowprocessfunction;
            //物料和工序都需要
            if (IsMaterial && IsProcedure)
            {
                // The material group starts at 物料加工工序信息, which exists because process management
                // is on in this branch. Everything before it, the finished-product part, becomes
                // one merged range that keeps row 0's existing caption.
                int materialindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, materialindex - 1));
                firstrow.GetCell(materialindex).SetCellValue("物料");

                //工序
                int lastnum = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                // Example: with 物料加工工序信息 at 20 and 加工工序信息 at 35, the merged ranges are 0–19, 20–34
                // labelled 物料, and 35 to the last column labelled 工序.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, materialindex, lastnum - 1));
                firstrow.GetCell(lastnum).SetCellValue("工序");

                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, lastnum, headrow.LastCellNum - 1));
            }
            //有物料无工序
            else if (IsMaterial && !IsProcedure)
            {
                // The material block starts with 物料加工工序信息 when the setting is on and with 物料信息
                // otherwise, matching what ExcelCreateDetailCell appended.
                int materialindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料加工工序信息");
                if (!TelriDor.Web.Config.UserConfigSetting.allowprocessfunction)
                {
                    materialindex = headrow.Cells.FindIndex(s => s.StringCellValue == "物料信息");
                }
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, materialindex - 1));
                firstrow.GetCell(materialindex).SetCellValue("物料");
                // The material range runs to the last column because no process block follows.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, materialindex, headrow.LastCellNum - 1));
            }
            //无物料有工序
            else if (!IsMaterial && IsProcedure)
            {
                // Without material, the process block follows the finished-product block directly.
                int lastnum = headrow.Cells.FindIndex(s => s.StringCellValue == "加工工序信息");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, lastnum - 1));
                firstrow.GetCell(lastnum).SetCellValue("工序");
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, lastnum, headrow.LastCellNum - 1));
            }
            else
            {
                // With neither group, row 0 becomes one range across every column.
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, headrow.LastCellNum - 1));
            }
        }
        /// <summary>
        /// 添加字段
        /// </summary>
        /// <param name="cellStyle"></param>
        /// <param name="DataField"></param>
        /// <param name="headrow"></param>
        /// <param name="firstrow"></param>
        /// <param name="InsertIndex"></param>
        public static void AddField(ICellStyle cellStyle, string[] DataField, IRow headrow, IRow firstrow, int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // Same algorithm as AddUseDefine, but it takes plain names instead of UdColumn
            // entries; an empty array adds nothing.
            if (DataField.Length == 0)
            {
                return;
            }
            int lastnum = headrow.LastCellNum;
            for (int i = 0; i < DataField.Length; i++)
            {
                ICell Hcell = headrow.CreateCell(lastnum + i);//标题头部
                Hcell.CellStyle = cellStyle;
                Hcell.SetCellType(CellType.String);
                ICell hcell = firstrow.CreateCell(lastnum + i);//标题头部下一行
                hcell.CellStyle = cellStyle;
                hcell.SetCellType(CellType.String);
                hcell.SetCellValue("");
                if (IsLastOne)
                {
                    // Name prefixes the field. Every call in this class passes an empty Name and
                    // IsLastOne true, so here AddField always appends.
                    Hcell.SetCellValue(Name + DataField[i]);
                    continue;
                }
                //倒推移动后的位置始终排在后面的是增加的数据
                //要让其顺序填充正确
                for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                {
                    // Same right shift of field-row text as in AddUseDefine; it runs only when
                    // IsLastOne is false.
                    headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                }
                headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
            }
        }
        #endregion
    }
}
