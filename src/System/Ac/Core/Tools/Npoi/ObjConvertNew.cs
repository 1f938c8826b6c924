/*
 * Moves Excel import data between NPOI workbooks, DataTables and session state, with only the
 * Export_Voucher import type mapped. GetExcelDynamicsImportData reads the first sheet's header row
 * into captions mapped to field names built from the column index, and loads the data rows as
 * trimmed strings. GetImportDataTableBefore takes a DataTable stored under the session key
 * ExcelImport{type}, keeps the columns chosen in the config and renames them to DTO property
 * names. GetImportDataTableAfter reads typed results from the same key. GetImportExcelStream
 * writes them out with a leading 导入结果 column, which a re-import of that file skips. CreateTemplate
 * builds a header-only workbook from the attributed properties of the import DTO.
 */
using Ac.Core.Cache;
using Ac.Core.Session;
using Ac.Model.Attr;
using Ac.Model.Enum;
using Ac.Model.System.Excel;
using Ac.Model.System.ExcelNew;
using Ac.Model.System.ExcelNew.Entity;
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ac.Core.Tools.Npoi;

public static class ObjConvertNew
{
    public static ObjResult<MatchPreviewDto> GetExcelDynamicsImportData(Stream stream)
    {
        //读取第一个sheet
        var sheet = NPOI.SS.UserModel.WorkbookFactory.Create(stream).GetSheetAt(0);
        var columnCount = 0;
        var addReturn = false;

        var dic = new List<MatchColumnConfigDto>();

        var headerRow = sheet.GetRow(0);
        if (headerRow == null) return ObjResult<MatchPreviewDto>.Error("检测到第一行为空");
        // FirstCellNum above 0 means column A of the header row has no cell.
        if (headerRow.FirstCellNum > 0) return ObjResult<MatchPreviewDto>.Error("检测到有标题行标题为空");
        // LastRowNum is zero-based, so a value below 1 means the sheet holds only the header row.
        if (sheet.LastRowNum < 1) return ObjResult<MatchPreviewDto>.Error($"检测到Excel没有数据");
        // LastCellNum is one past the last cell index, so a gap in the header row makes GetCell
        // return null below, which is reported as a blank title.
        columnCount = headerRow.LastCellNum;

        for (int i = 0; i < columnCount; i++)
        {
            var cell = headerRow.GetCell(i);
            if (cell == null) return ObjResult<MatchPreviewDto>.Error("检测到有标题行标题为空");
            if (cell.IsMergedCell) return ObjResult<MatchPreviewDto>.Error("检测到有标题行为合并单元格");
            var value = cell.StringCellValue.Trim();
            if (value.IsNullOrWhiteSpace()) return ObjResult<MatchPreviewDto>.Error("检测到有标题行标题为空");
            // A first header of 导入结果 marks a file written by GetImportExcelStream. That column is
            // left out of dic, but its index still counts, so the next header becomes column101.
            if (i == 0 && value == "导入结果") //跳过
            {
                addReturn = true;
                continue;
            }

            // Field names come from the header index. For example, the header at index 2 becomes
            // column102, and the data loop below builds the same name from j to fill that column.
            dic.Add(new MatchColumnConfigDto { Caption = value, DataField = $"column{i + 100}" });
        }

        //构建一个datatable
        var dt = new DataTable();
        var type = typeof(string);

        foreach (var item in dic)
        {
            dt.Columns.Add(new DataColumn(item.DataField, type));
        }

        var isAdd = false;
        // Starts at 1 to skip the header row. The upper bound is inclusive because LastRowNum is
        // the last row's index.
        for (int i = 1; i <= sheet.LastRowNum; i++)
        {
            var row = sheet.GetRow(i);
            // Rows that are missing, or that have no cells, are skipped entirely.
            if (row != null && row.Cells.Count != 0)
            {
                var newRow = dt.NewRow();
                isAdd = false;
                // Starting at the row's first cell leaves any leading empty columns as DBNull.
                // Cells past the header's width are ignored.
                for (int j = row.FirstCellNum; j < columnCount; j++)
                {
                    if (j == 0 && addReturn)
                        continue;
                    try
                    {
                        //默认也是将值转为字符串
                        newRow[$"column{j + 100}"] = ObjConvert.GetCellValue(row.GetCell(j)).Trim().Galbenia3CharsReplace();
                        // isAdd records whether any cell in this row is non-blank. A row whose
                        // cells are all blank after trimming is not added.
                        if (!isAdd)
                        {
                            if (!string.IsNullOrWhiteSpace(newRow[$"column{j + 100}"].ToString()))
                            {
                                isAdd = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // i is the zero-based sheet index, which is also the data row's position
                        // below the header. j + 1 is the 1-based column.
                        return ObjResult<MatchPreviewDto>.Error($"读取Excel数据第{i}行第{j + 1}列发生错误:{ex.Message}");
                    }
                }

                if (isAdd)
                {
                    dt.Rows.Add(newRow);
                }
            }
        }

        return new ObjResult<MatchPreviewDto>() { data = new MatchPreviewDto() { ExcelColumns = dic, ExcelData = dt } };
    }

    /// <summary>
    /// 获取系统中的导入表头
    /// </summary>
    /// <returns></returns>
    public static List<ImportColumnConfigDto> GetInImportSysColumns(ExcelImportType importType)
    {
        var dtoType = GetImportDtoType(importType);
        var propertyInfos = dtoType.GetProperties();
        var dic = new List<ImportColumnConfigDto>();
        var type = typeof(ColumnAttribute);
        // Ids start at 1, in reflection order. They count only properties whose attribute has a
        // non-blank name.
        int i = 1;
        foreach (var item in propertyInfos)
        {
            var column = (ColumnAttribute)item.GetCustomAttribute(type);
            if (column != null && !column.Name.IsNullOrWhiteSpace())
            {
                dic.Add(new ImportColumnConfigDto
                {
                    Id = i++,
                    PropertyName = item.Name,
                    Name = column.Name.Trim(),
                    Required = column.Required,
                    RequiredCondition = column.RequiredCondition,
                    Area = column.Area
                });
            }
        }

        return dic;
    }


    #region 读取导入
    /// <summary>
    /// 获取导入前的网格数据
    /// </summary>
    /// <returns></returns>
    public static ObjResult<DataTable> GetImportDataTableBefore(ExcelPreviewConfigDto par)
    {
        //从会话中获取数据
        var dt = SessionTools.GetValue<DataTable>($"ExcelImport{par.ImportType}");
        // Fails when nothing is stored under the key or the stored table has no columns.
        if (dt == null || dt.Columns.Count == 0)
        {
            return ObjResult<DataTable>.Error("没有获取Excel数据！");
        }

        // If a DtColumn is not in the session table, CopyColumns throws when it reads that
        // column's DataType.
        var newTable = dt.CopyColumns(par.ColumnConfig.Select(p => p.DtColumn).ToArray());
        foreach (var item in par.ColumnConfig)
        {
            // Renaming to property names lets later steps address columns by DTO property. If two
            // config entries share a PropertyName, the second rename throws.
            newTable.Columns[item.DtColumn].ColumnName = item.PropertyName;
        }

        return new ObjResult<DataTable>(newTable);
    }

    /// <summary>
    /// 获取导入后的数据
    /// </summary>
    /// <returns></returns>
    public static DataTable GetImportDataTableAfter(ExcelPreviewConfigDto par, bool exportErrorResult = false)
    {
        // Only Export_Voucher is handled, and any other type throws. The switch in
        // GetImportDtoType must map the same types.
        switch (par.ImportType)
        {
            case ExcelImportType.Export_Voucher:
                return GetDataTable<Ac_Bill_Voucher_Import_Dto>(par, exportErrorResult);
            default:
                throw new Exception($"导入类型{par.ImportType}未未知");
        }
    }

    private static DataTable GetDataTable<T>(ExcelPreviewConfigDto par, bool exportErrorResult)
        where T : ImportExportBase
    {
        // Same key as GetImportDataTableBefore, but the stored value is read here as a typed
        // result list.
        var sessionKey = $"ExcelImport{par.ImportType}";
        var columnNames = par.ColumnConfig.Select(p => p.PropertyName).ToList();
        // Message is appended so the table also carries each row's result text, which
        // GetImportExcelStream writes to column 0.
        columnNames.Add("Message");

        // With exportErrorResult set, only rows whose Code is negative are kept. A missing session
        // value gives null in either branch.
        var list = exportErrorResult
            ? SessionTools.GetValue<List<T>>(sessionKey)?.Where(p => p.Code < 0).ToList()
            : SessionTools.GetValue<List<T>>(sessionKey);
        

        return list.ToDataTable(columnNames.ToArray());
    }
    #endregion

    /// <summary>
    /// 从会话中获取结果的dt，并转为内存流
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public static NpoiMemoryStream GetImportExcelStream(ExcelPreviewConfigDto config, DataTable sourceTable,
        string fileExtension)
    {
        // 创建N工作簿和表单

        NPOI.SS.UserModel.IWorkbook workbook;
        // Any extension other than xlsx, compared case-insensitively, produces a legacy HSSF
        // (.xls) workbook.
        if (fileExtension.ToLower().Equals("xlsx"))
            workbook = new XSSFWorkbook();
        else
            workbook = new HSSFWorkbook();

        NPOI.SS.UserModel.ISheet sheet = workbook.CreateSheet(config.ImportType.GetDescription() + "导入结果");
        var columnNames = new List<string>();
        var rowOne = sheet.CreateRow(0);
        // columnNames is kept in step with the header cells, so index i reads the matching
        // DataTable column. Two config columns give headers [导入结果, cap1, cap2] and names [Message,
        // prop1, prop2].
        rowOne.CreateCell(0).SetCellValue("导入结果");
        columnNames.Add("Message");

        for (int i = 0; i < config.ColumnConfig.Count; i++)
        {
            rowOne.CreateCell(i + 1).SetCellValue(config.ColumnConfig[i].Caption);
            columnNames.Add(config.ColumnConfig[i].PropertyName);
        }

        var rowIndex = 0;
        //导出数据
        foreach (DataRow dr in sourceTable.Rows)
        {
            // Data starts at sheet row 1, directly under the header.
            var dataRow = sheet.CreateRow(rowIndex = rowIndex + 1);
            
            for (int i = 0; i < columnNames.Count; i++)
            {
                // Every value is written as text. DBNull becomes an empty string, and a name
                // missing from sourceTable makes the indexer throw.
                dataRow.CreateCell(i, NPOI.SS.UserModel.CellType.String).SetCellValue(dr[columnNames[i]].ToString());
            }
        }

        // NPOI widths are in 1/256 of a character, so 8960 gives column 0 a width of 35
        // characters.
        sheet.SetColumnWidth(0, 8960);

        //冻结首行并移动
        sheet.CreateFreezePane(1, 1, 1, 1);

        //导出为内存流  
        NpoiMemoryStream ms = new NpoiMemoryStream();
        workbook.Write(ms, false);
        ms.Flush();
        // The stream is rewound so the caller reads the workbook from its first byte.
        ms.Position = 0;
        ms.AllowClose = true;

        return ms;
    }

    /// <summary>
    /// 获取导入模板
    /// </summary>
    /// <param name="importType"></param>
    /// <returns></returns>
    public static NpoiMemoryStream CreateTemplate(ExcelImportType importType)
    {
        var columnInfo = GetInImportSysColumns(importType); //系统要导入的列

        // 创建N工作簿和表单
        NPOI.SS.UserModel.IWorkbook workbook = new XSSFWorkbook();
        NPOI.SS.UserModel.ISheet sheet = workbook.CreateSheet(importType.GetDescription());

        // Despite its name, this style uses a blue font. It is applied only to headers of required
        // columns.
        var redStyle = workbook.CreateCellStyle();

        //设置文本颜色为蓝
        NPOI.SS.UserModel.IFont font = workbook.CreateFont();
        font.Color = NPOI.HSSF.Util.HSSFColor.Blue.Index;
        redStyle.SetFont(font);


        var rowOne = sheet.CreateRow(0);
        var i = 0;
        foreach (var item in columnInfo)
        {
            var cell = rowOne.CreateCell(i);
            cell.SetCellValue(item.Name);
            // Both unconditionally required and conditionally required columns get the highlight.
            if (item.Required || item.RequiredCondition)
            {
                cell.CellStyle = redStyle;
            }

            // Names of up to 4 characters get 2560, which is 10 character widths. A 6-character
            // name gets (6 + 1) * 2 * 256 = 3584, which is 14 widths.
            sheet.SetColumnWidth(i, item.Name.Length <= 4 ? 2560 : (item.Name.Length + 1) * 2 * 256);
            i++;
        }

        //创建流对象  
        NpoiMemoryStream ms = new NpoiMemoryStream();
        workbook.Write(ms, false);
        ms.Flush();
        ms.Position = 0;
        ms.AllowClose = true;

        return ms;
    }

    #region Helper
    private static Type GetImportDtoType(ExcelImportType importType)
    {
        // Maps each import type to the DTO whose attributes define the template columns. An
        // unmapped type throws.
        switch (importType)
        {
            case ExcelImportType.Export_Voucher:
                return typeof(Ac_Bill_Voucher_Import_Dto);
            default:
                throw new Exception($"未找到ExcelImportType对应{importType}的模型");
        }
    }
    #endregion

}
