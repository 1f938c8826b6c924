/*
 * Rewrites a bill spreadsheet so its header rows carry user-defined columns and saves the result
 * as a new file, and it also builds the matching column metadata list. PacketExcel loads sheet 0,
 * inserts user-defined headings after anchor headings in row 1, hands five detail-heading
 * positions to RedData, then rebuilds the row-0 group merges to fit the wider layout.
 * PacketDetailExcel only inserts deduplicated detail columns after the heading in row 0. Anchors
 * are found by heading text, so each search must run after the inserts that shift columns.
 * PackTableColumn applies the same three anchors to a column list.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel.Stocks
{
    /// <summary>
    /// 分拆订单
    /// </summary>
    [IocServiceNamed("PACKET_VCHTYPE_PacketExcel")]
    public class PacketPacketBill : ExcelHelper, IPacketAppManger, ITransientDependency
    {
       
        #region 公共方法 (整单)

        /// <summary>
        /// 打印整单导出
        /// </summary>
        /// <param name="sourceFilePath">原文件路径 </param>
        /// <param name="definelist">自定义字段列表</param>
        /// <param name="newFilePath">新文件存放路径</param>
        /// <returns></returns>
        public ResultOutput PacketExcel(string sourceFilePath, List<PacketColumnList.UdColumn> definelist, string newFilePath)
        {
            // Failures set Code to "ERROR" with a message and return early; success only fills
            // ResultData with the output path.
            ResultOutput result = new ResultOutput();
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    result.Code = "ERROR";
                    result.Msg = "文件不存在";
                    return result;
                }
                var fileType = GetExcelType(sourceFilePath);

                IWorkbook workbook = null;
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(fileType, fs);

                    //获取sheet表
                    ISheet sheet = null;
                    // Only the first sheet is processed; any other sheets are written back as they
                    // were loaded.
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    // Row 0 holds the merged group labels and row 1 the field headings; every
                    // heading lookup below reads row 1.
                    IRow firstrow = sheet.GetRow(0);
                    IRow secondrow = sheet.GetRow(1);

                    // Columns are inserted before the merges are rebuilt, so the group ranges are
                    // computed from the final heading positions.
                    ExcelCreateCell(sheet, workbook, firstrow, secondrow, definelist);

                    ProcessData(workbook, sheet, secondrow);

                    AddMergedRegion(sheet, firstrow, secondrow);
                }

                // File.Create truncates an existing file at newFilePath.
                using (FileStream outfs = File.Create(newFilePath))
                {
                    workbook.Write(outfs, false);
                    outfs.Close();
                }

                workbook = null;

                result.ResultData = newFilePath;
            }
            catch (Exception exp)
            {
                result.Code = "ERROR";
                result.Msg = exp.Message;
            }
            return result;
        }

        public static void ExcelCreateCell(ISheet sheet, IWorkbook workbook, IRow firstrow, IRow secondrow, List<PacketColumnList.UdColumn> definelist)
        {

            #region 单据自定义栏目

            {
                // FindIndex gives the position in the row's cell list; a missing heading yields
                // -1, so inserts then start at position 0.
                int columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "摘要");

                List<PacketColumnList.UdColumn> columnlist = definelist.Where(s => s.DetailPart == PacketColumnList.DetailPart.Main).ToList();
                AddBillUseDefine(workbook, columnlist, firstrow, secondrow, columnIndex + 1, "", false);

            }
            #endregion 单据自定义栏目

            {
                // This lookup runs after the main-part inserts, which may have shifted the heading
                // to the right, so it must stay after the block above.
                int columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "出库备注");

                List<PacketColumnList.UdColumn> columnlist = definelist.Where(s => s.DetailPart == PacketColumnList.DetailPart.DetailOut).ToList();
                AddBillUseDefine(workbook, columnlist, firstrow, secondrow,  columnIndex + 1, "出库", false);

            }
          
            {
                // Searched last because both earlier blocks can move this heading.
                int columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "入库备注");

                List<PacketColumnList.UdColumn> columnlist = definelist.Where(s => s.DetailPart == PacketColumnList.DetailPart.DetailIn).ToList();
                AddBillUseDefine(workbook, columnlist, firstrow, secondrow,  columnIndex + 1, "入库", false);

            }
        }

        public static void ProcessData(IWorkbook workbook, ISheet sheet, IRow secondrow)
        {
            #region 单据明细 单据格式转换

            string[] firstDetailStr =
                         new string[] {
                            "出库商品信息",
                            "出库数量",
                            "入库商品信息",
                            "入库数量",
                            "入库单价"};
            int firstIndex = 0;
            // Each heading's position goes to RedData in turn; a missing heading passes -1.
            foreach (string item in firstDetailStr)
            {
                firstIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == item);
                RedData(workbook, sheet, firstIndex);
            }
            #endregion 单据明细 单据格式转换
        }

        public static void AddMergedRegion(ISheet sheet, IRow firstrow, IRow secondrow)
        {
            // 先移除之前的所有合并列
            for (int i = sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                // Removing from the highest index down keeps the remaining indices valid while the
                // list shrinks.
                sheet.RemoveMergedRegion(i);
            }
            // 获取各标签的列索引位置
            int ws1_1 = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体出库仓库信息");
            int ws2_1 = secondrow.Cells.FindIndex(s => s.StringCellValue == "表体入库仓库信息");
            // These three headings split row 0 into four groups, and each one starts a new merged
            // label.
            int ws3_1 = secondrow.Cells.FindIndex(s => s.StringCellValue == "费用项目信息");

            //合并第一行每个标签的列
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, ws1_1 - 1));
          
            firstrow.GetCell(ws1_1).SetCellValue("表体出库信息");

            // Example: with headings at 10, 20 and 25 and LastCellNum 30, row 0 is merged over
            // 0–9, 10–19, 20–24 and 25–29, and each group's label is written in its first cell.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, ws1_1,  ws2_1 - 1));
            firstrow.GetCell(ws2_1).SetCellValue("表体入库信息");

            sheet.AddMergedRegion(new CellRangeAddress(0, 0,ws2_1,  ws3_1 - 1));
            firstrow.GetCell(ws3_1).SetCellValue("表尾费用信息");

            // LastCellNum is one past the last cell, so the final group ends on the last used
            // column.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, ws3_1, secondrow.LastCellNum - 1));
    
        }


        #endregion 公共方法 (整单)

        #region 公共方法 (明细)

        /// <summary>
        /// 打印明细导出
        /// </summary>
        /// <param name="sourceFilePath">原文件路径 </param>
        /// <param name="definelist">自定义字段列表</param>
        /// <param name="newFilePath">新文件存放路径</param>
        /// <returns></returns>
        public ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<PacketColumnList.UdColumn> definelist, string newFilePath)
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
                var fileType = GetExcelType(sourceFilePath);

                IWorkbook workbook = null;
                using (FileStream fs = System.IO.File.Open(sourceFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    workbook = CreateWorkBook(fileType, fs);

                    //获取sheet表
                    ISheet sheet = null;
                    sheet = workbook.GetSheetAt(0);
                    if (sheet == null)
                    {
                        result.Code = "ERROR";
                        result.Msg = "Excel中的工作薄不存在";
                        return result;
                    }

                    IRow firstrow = sheet.GetRow(0);

                    // Row 0 is passed as the heading row here, unlike the whole-bill layout, which
                    // reads headings from row 1.
                    ExcelCreateDetailCell(sheet, workbook, firstrow, definelist);

                
                }

                using (FileStream outfs = File.Create(newFilePath))
                {
                    workbook.Write(outfs, false);
                    outfs.Close();
                }

                workbook = null;

                result.ResultData = newFilePath;
            }
            catch (Exception exp)
            {
                result.Code = "ERROR";
                result.Msg = exp.Message;
            }
            return result;
        }

        public static void ExcelCreateDetailCell(ISheet sheet, IWorkbook workbook, IRow secondrow, List<PacketColumnList.UdColumn> definelist)
        {
            {
                int columnIndex = secondrow.Cells.FindIndex(s => s.StringCellValue == "备注");
                // Outbound and inbound fields with the same DefaultName collapse to one column,
                // keeping the first in list order, so each shared field appears once in the detail
                // layout.
                List<PacketColumnList.UdColumn> columnlist = definelist
                    .Where(s => s.DetailPart == PacketColumnList.DetailPart.DetailOut || s.DetailPart == PacketColumnList.DetailPart.DetailIn)
                    .GroupBy(s => s.DefaultName)
                    .Select(g => g.First())
                    .ToList();
                // No label row is passed, and the final flag asks for plain appending with no
                // prefix.
                AddBillUseDefine(workbook, columnlist, null, secondrow, columnIndex + 1, "", true);
            }
        }

        public static void AddField(
          ICellStyle cellStyle, string[] DataField,
          IRow headrow, IRow firstrow,
          int InsertIndex, string Name = "", bool IsLastOne = false)
        {
            // An empty field list adds nothing, not even blank cells.
            if (DataField.Length == 0)
            {
                return;
            }
            // New cells are always created at the end of both rows, starting at the original
            // LastCellNum.
            int oldlastindex = headrow.LastCellNum;

            ISheet currentSheet = headrow.Sheet;
            for (int i = 0; i < DataField.Length; i++)
            {
                int insertIndex = oldlastindex + i;

                ICell MoveCell = headrow.CreateCell(insertIndex);
                MoveCell.CellStyle = cellStyle;
                MoveCell.SetCellType(CellType.String);

                ICell MoveCell_two = firstrow.CreateCell(insertIndex);
                MoveCell_two.CellStyle = cellStyle;
                MoveCell_two.SetCellType(CellType.String);
                // The second row only gets an empty string cell at the new position, so its
                // existing cells do not move.
                MoveCell_two.SetCellValue("");

                // When appending, the heading text goes straight into the new end cell; otherwise
                // the text is shifted to open a gap at InsertIndex + i.
                if (IsLastOne)
                {
                    MoveCell.SetCellValue(Name + DataField[i]);
                }
                else
                {
                    // Example: headings A B C D E, InsertIndex 2, one field "X" with Name "出库":
                    // cell 5 is created, then cells 5, 4 and 3 take E, D and C, and cell 2 becomes
                    // "出库X", giving A B 出库X C D E. Only heading text moves.
                    for (int j = headrow.LastCellNum - 1; j > InsertIndex + i; j--)
                    {
                        headrow.Cells[j].SetCellValue(headrow.Cells[j - 1].StringCellValue);
                    }
                    headrow.Cells[InsertIndex + i].SetCellValue(Name + DataField[i]);
                }
                // Style is applied to the newly created column index, not to the insert position.
                ApplyColumnStyle(currentSheet, insertIndex, cellStyle);
            }

        }

      

        #endregion  公共方法（明细）

       
        #region 暂时用不到 PackExcelforBase接口实现

        public ResultOutput PacketBaseExcel(string sourceFilePath, IList<UserDefineColumnDto> definelist, string newFilePath)
        {
            throw new NotImplementedException();
        }

        #endregion //暂时用不到 PackExcelforBase接口实现

        #region 导出对应单据的列信息

        public void PackTableColumn(List<Column> tableColumn, int exceType, List<UdColumn> defineList)
        {


            // Fields whose FiledType is in this set use the "BillDIYFullName_" prefix; all others
            // use "BillDIY_".
            List<int> StringUdType = new List<int>() { 6, 7, 8, 9, 10, 11, 12 };

            {
                List<UdColumn> mainList = defineList.Where(s => s.DetailPart == PacketColumnList.DetailPart.Main).ToList();
                // Columns are inserted right after the "Comment" column, and index is advanced so
                // the inserts keep their list order. If nothing matches and the list holds no null
                // entries, IndexOf returns -1 and the inserts start at the front.
                int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Comment")) + 1;
                foreach (PacketColumnList.UdColumn item in mainList)
                {
                    string dataField = "BillDIY_";
                    if (StringUdType.Contains(item.FiledType))
                    {
                        dataField = "BillDIYFullName_";
                    }

                    // Example: "UD01" with FiledType 2 becomes "BillDIY_Ud01" with MaxLength
                    // DataLen; any other FiledType outside the set gives MaxLength 1000.
                    Column col = new Column()
                    {
                        DataField = dataField + item.UserDefineColumnName.Replace("UD", "Ud"),
                        Caption = item.DisplayName,
                        IsUserDefine = true,
                        MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                        DetailPart = item.DetailPart,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID),
                    };
                    tableColumn.Insert(index, col);
                    index++;
                }
            }

            {
                List<UdColumn> mainList = defineList.Where(s => s.DetailPart == PacketColumnList.DetailPart.DetailOut).ToList();
                // Outbound detail fields follow the "Remarks" column. Their "UdS" field names and
                // "出库" captions keep them apart from the main-part columns.
                int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks")) + 1;
                foreach (PacketColumnList.UdColumn item in mainList)
                {
                    string dataField = "BillDIY_";
                    if (StringUdType.Contains(item.FiledType))
                    {
                        dataField = "BillDIYFullName_";
                    }

                    Column col = new Column()
                    {
                        DataField = dataField + item.UserDefineColumnName.Replace("UD", "UdS"),
                        Caption = "出库" + item.DisplayName,
                        IsUserDefine = true,
                        MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                        DetailPart = item.DetailPart,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID),
                    };
                    tableColumn.Insert(index, col);
                    index++;
                }
            }
            {
                List<UdColumn> mainList = defineList.Where(s => s.DetailPart == PacketColumnList.DetailPart.DetailIn).ToList();
                // Inbound detail fields follow "Remarks_In". They reuse the outbound naming with
                // an "_In" suffix, so "UD01" becomes "BillDIY_UdS01_In", matching the suffix on
                // the anchor column.
                int index = tableColumn.IndexOf(tableColumn.Find(v => v.DataField == "Remarks_In")) + 1;
                foreach (PacketColumnList.UdColumn item in mainList)
                {
                    string dataField = "BillDIY_";
                    if (StringUdType.Contains(item.FiledType))
                    {
                        dataField = "BillDIYFullName_";
                    }

                    Column col = new Column()
                    {
                        DataField = dataField + item.UserDefineColumnName.Replace("UD", "UdS") + "_In",
                        Caption = "入库" + item.DisplayName,
                        IsUserDefine = true,
                        MaxLength = item.FiledType == 2 ? item.DataLen : 1000,
                        DetailPart = item.DetailPart,
                        DataType = GetDataTypeByDataTypeID(item.DataTypeID),
                    };
                    tableColumn.Insert(index, col);
                    index++;
                }
            }
        }

        #endregion 
    }
}
