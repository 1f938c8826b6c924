/*
 * Builds an .xlsx import template from an import DTO's column attributes and saves it in a temp
 * folder. GetImportDtoType picks the DTO, ObjConvert.GetColumns supplies the captions, and the
 * result file later feeds ObjConvert.GetNpoiMemoryStream. Each call rebuilds and overwrites the
 * file of the same name.
 */
using Ac.Model.Enum;
using Ac.Model.System.Excel.Entity;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Linq;

namespace Ac.Core.Tools.Npoi;

/// <summary>
/// Excel 导入模板：由导入实体的 ColumnAttribute 生成，写在临时目录下
/// </summary>
public static class ExcelTemplate
{
    /// <summary>
    /// 模板文件的路径。isTemplate 为 true 时是供下载的导入模板，为 false 时是导入结果的模板（首列为"导入结果"）。
    /// 银行对账单和出纳日记账的表头在第一行，其余的第一行为标题、表头在第二行
    /// </summary>
    public static string GetExcelTemplatePath(ExcelImportType importType, bool isTemplate)
    {
        // Captions are trimmed here and in ObjConvert, so both sides compare the same text.
        var columns = ObjConvert.GetColumns(GetImportDtoType(importType)).Select(p => p.Column.Name.Trim()).ToList();
        // For the result template, the ObjConvert.ResultCaption column is placed first;
        // GetNpoiMemoryStream writes Message under that caption.
        if (!isTemplate)
            columns.Insert(0, ObjConvert.ResultCaption);
        // This row index must match the HeadRowLineNumber later passed to ExcelToList, or headers
        // will not be found on import.
        int headRowLineNumber = importType == ExcelImportType.CashierAccountBill || importType == ExcelImportType.CashierJournalBill ? 0 : 1;

        var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet(importType.GetDescription());
        // Only when the header is on the second row does the first row carry the title text.
        if (headRowLineNumber > 0)
            sheet.CreateRow(0).CreateCell(0).SetCellValue(importType.GetDescription() + "导入");
        var headRow = sheet.CreateRow(headRowLineNumber);
        for (int i = 0; i < columns.Count; i++)
        {
            headRow.CreateCell(i).SetCellValue(columns[i]);
            // Column width is in 1/256 of a character. Captions of up to four characters get 10
            // characters; a six-character caption gets (6+1)*2 = 14.
            sheet.SetColumnWidth(i, columns[i].Length <= 4 ? 2560 : (columns[i].Length + 1) * 2 * 256);
        }

        var folder = Path.Combine(Path.GetTempPath(), "AcExcelTemplate");
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, importType.GetDescription() + (isTemplate ? "导入模板" : "导入结果") + ".xlsx");
        // The workbook is written to a uniquely named file first, so concurrent calls never write
        // into the same file.
        var temporary = path + "." + Guid.NewGuid().ToString("N");
        using (var file = File.Create(temporary))
            workbook.Write(file, false);
        // Moving with overwrite replaces any earlier file at path in one step.
        File.Move(temporary, path, true);
        return path;
    }

    private static Type GetImportDtoType(ExcelImportType importType)
    {
        switch (importType)
        {
            case ExcelImportType.BasAccount:
                return typeof(Ac_Bas_Account_Import_Dto);
            case ExcelImportType.AssetInit:
            case ExcelImportType.AssetInventory:
                return typeof(Ac_Bas_Asset_Import_Dto);
            case ExcelImportType.CashierAccountBill:
                return typeof(Ac_Bill_Cashier_Account_Import_Dto);
            case ExcelImportType.CashierJournalBill:
                return typeof(Ac_Bill_Cashier_Journal_Import_Dto);
            case ExcelImportType.FinanceInit:
                return typeof(Ac_Bas_Finance_Init_Import_Dto);
            default:
                // An import type without a mapped DTO fails here before any file is created.
                throw new Exception($"未找到ExcelImportType对应{importType}的模型");
        }
    }
}
