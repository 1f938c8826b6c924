using NPOI.SS.UserModel;
using System;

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
        var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
        switch (type)
        {
            case CellType.Numeric:
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    var date = cell.DateCellValue ?? DateTime.MinValue;
                    return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
                }
                return cell.NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            case CellType.String:
                return cell.StringCellValue ?? string.Empty;
            case CellType.Boolean:
                return cell.BooleanCellValue.ToString();
            default:
                return string.Empty;
        }
    }
}
