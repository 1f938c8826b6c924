/*
 * Converts between Excel sheets and import DTOs. Columns are matched by the trimmed
 * ColumnAttribute name against header captions, never by position. ExcelToList reads rows into
 * DTOs and flags bad values. GetNpoiMemoryStream writes DTOs back under a template's headers with
 * the Message result column. GetColumns and GetCellValue are shared by both directions and by
 * ExcelTemplate.
 */
using Ac.Model.Attr;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;
using NPOI.SS.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ac.Core.Tools.Npoi;

/// <summary>
/// Excel 与对象的转换
/// </summary>
public static class ObjConvert
{
    /// <summary>
    /// 单元格的值转为字符串：空单元格为空字符串，日期格式的数字为 yyyy-MM-dd（有时间部分时为 yyyy-MM-dd HH:mm:ss），
    /// 公式取其计算结果
    /// </summary>
    public static string GetCellValue(ICell cell)
    {
        if (cell == null)
            return string.Empty;
        // For formulas, the cached result type is used, so the last computed value is read, not
        // the formula text.
        var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
        switch (type)
        {
            case CellType.Numeric:
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    // A missing date value falls back to DateTime.MinValue instead of throwing.
                    var date = cell.DateCellValue ?? DateTime.MinValue;
                    // A pure date prints as yyyy-MM-dd; a cell holding noon adds " 12:00:00".
                    return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
                }
                // Invariant culture gives "1234.5" with a dot and no group separator, whatever the
                // server culture.
                return cell.NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            case CellType.String:
                return cell.StringCellValue ?? string.Empty;
            case CellType.Boolean:
                // Prints as "True" or "False".
                return cell.BooleanCellValue.ToString();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// 导入实体的显示列：首列为导入结果（Message），其后按属性顺序为有 ColumnAttribute 的属性
    /// </summary>
    public static List<ShowExcelColumnConfigDto> GetColumnInfoByEntity<T>() where T : ImportExportBase
    {
        // The Message column comes first so the result text lines up with GetNpoiMemoryStream's
        // result column.
        var columns = new List<ShowExcelColumnConfigDto> { new ShowExcelColumnConfigDto { Caption = ResultCaption, DataField = nameof(ImportExportBase.Message), TextAlign = "left" } };
        // TextAlign is lower-cased, so an enum member Left becomes "left".
        columns.AddRange(GetColumns(typeof(T)).Select(p => new ShowExcelColumnConfigDto { Caption = p.Column.Name.Trim(), DataField = p.Property.Name, TextAlign = p.Column.TextAlign.ToString().ToLower() }));
        return columns;
    }

    /// <summary>
    /// 读取 Excel 的第一个表：第 HeadRowLineNumber 行（从 0 起）为表头，表头文字对应 ColumnAttribute 的名称，
    /// 其下每个非空行为一条记录；值不能转为属性类型的行记为错误行（Code 小于 0）
    /// </summary>
    public static List<T> ExcelToList<T>(Stream stream, ConvertParameter parameter) where T : ImportExportBase
    {
        // Only the first sheet is read; any other sheets are ignored.
        var sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
        var headRow = sheet.GetRow(parameter.HeadRowLineNumber);
        CustomError.Check(headRow == null, "Excel 中没有表头行！");
        var columns = GetColumns(typeof(T));
        var cellColumns = new Dictionary<int, (PropertyInfo Property, ColumnAttribute Column)>();
        // FirstCellNum is -1 on an empty row, hence the Max. LastCellNum is one past the last
        // cell, so the loop bound is exclusive.
        for (int i = Math.Max((int)headRow.FirstCellNum, 0); i < headRow.LastCellNum; i++)
        {
            var caption = GetCellValue(headRow.GetCell(i)).Trim();
            // Headers that match no attribute are ignored. If two properties share a caption, the
            // first one gets the column.
            var column = columns.FirstOrDefault(p => p.Column.Name.Trim() == caption);
            // A failed lookup yields the default tuple, whose Property is null.
            if (column.Property != null)
                cellColumns[i] = column;
        }

        var list = new List<T>();
        // LastRowNum is the index of the last row, so the bound is inclusive.
        for (int r = parameter.HeadRowLineNumber + 1; r <= sheet.LastRowNum; r++)
        {
            var row = sheet.GetRow(r);
            if (row == null)
                continue;
            var values = cellColumns.ToDictionary(p => p.Key, p => GetCellValue(row.GetCell(p.Key)).Trim());
            // Rows whose mapped cells are all blank are skipped, even if unmapped cells hold text.
            if (values.Values.All(string.IsNullOrWhiteSpace))
                continue;
            var item = Activator.CreateInstance<T>();
            // Stores the zero-based sheet row index.
            item.DataRowLineNumber = r;
            foreach (var value in values)
            {
                var property = cellColumns[value.Key].Property;
                // Only FormatException is caught; an overflow or an invalid cast still propagates
                // out of ExcelToList.
                try
                {
                    property.SetValue(item, ToValue(value.Value, property.PropertyType));
                }
                catch (FormatException)
                {
                    // The row is kept and marked. When several cells fail, the Message of the last
                    // one remains.
                    item.Code = -1;
                    item.IsErrorRow = true;
                    item.Message = $"【{cellColumns[value.Key].Column.Name.Trim()}】的值【{value.Value}】格式不正确";
                }
            }
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// 把记录写进模板 path 的第一个表：表头在第 headRowLineNumber 行（从 0 起），记录写在其下；
    /// 表头为"导入结果"的列写 Message，其余列按 ColumnAttribute 的名称取属性值
    /// </summary>
    public static NpoiMemoryStream GetNpoiMemoryStream(string path, IEnumerable data, int headRowLineNumber)
    {
        IWorkbook workbook;
        using (var file = File.OpenRead(path))
            workbook = WorkbookFactory.Create(file);
        var sheet = workbook.GetSheetAt(0);
        var headRow = sheet.GetRow(headRowLineNumber);
        var rowIndex = headRowLineNumber;
        foreach (var item in data)
        {
            var columns = GetColumns(item.GetType());
            // Rows are created below the header, starting at headRowLineNumber + 1.
            var row = sheet.CreateRow(++rowIndex);
            // Columns are resolved per item from item.GetType(), so items of different import
            // types can share one call.
            for (int i = Math.Max((int)headRow.FirstCellNum, 0); i < headRow.LastCellNum; i++)
            {
                var caption = GetCellValue(headRow.GetCell(i)).Trim();
                // Captions that match no property give null and are written as empty cells.
                var value = caption == ResultCaption ? ((ImportExportBase)item).Message : columns.FirstOrDefault(p => p.Column.Name.Trim() == caption).Property?.GetValue(item);
                // Every cell is written as a string, so numbers and dates lose their cell type.
                row.CreateCell(i, CellType.String).SetCellValue(value?.ToString() ?? string.Empty);
            }
        }

        // The order is write, flush, rewind to 0, then set AllowClose, so the caller gets a stream
        // ready to read from its start.
        var ms = new NpoiMemoryStream();
        workbook.Write(ms, false);
        ms.Flush();
        ms.Position = 0;
        ms.AllowClose = true;
        return ms;
    }

    /// <summary>
    /// 导入结果列的表头
    /// </summary>
    internal const string ResultCaption = "导入结果";

    /// <summary>
    /// 有 ColumnAttribute（名称不为空）的属性，按声明顺序
    /// </summary>
    internal static List<(PropertyInfo Property, ColumnAttribute Column)> GetColumns(Type type)
    {
        // Only public properties are scanned, and attributes with blank names are dropped. Every
        // caller relies on this one list.
        return type.GetProperties()
            .Select(p => (Property: p, Column: p.GetCustomAttribute<ColumnAttribute>()))
            .Where(p => p.Column != null && !string.IsNullOrWhiteSpace(p.Column.Name))
            .ToList();
    }

    private static object ToValue(string value, Type type)
    {
        // Strings are returned unchanged; blank stays blank.
        if (type == typeof(string))
            return value;
        var target = Nullable.GetUnderlyingType(type) ?? type;
        // A blank cell gives 0 for int, and null for int? or for any non-string reference type.
        if (string.IsNullOrWhiteSpace(value))
            return target == type && type.IsValueType ? Activator.CreateInstance(type) : null;
        // Invariant parsing accepts "12.5" for decimal. "1,234" for int throws FormatException,
        // which ExcelToList records as an error row.
        return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }
}
