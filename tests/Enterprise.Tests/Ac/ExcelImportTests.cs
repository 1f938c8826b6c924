/*
 * Checks the voucher import's Excel side without a database. One test reads the template
 * ObjConvertNew writes, checking its header order and that required headers use a different font
 * colour. The other tests build sheets in memory, write them to a stream and run them through
 * GetExcelDynamicsImportData, then check which columns and rows come back, or what error comes
 * back.
 */
using System.IO;
using System.Linq;
using Ac.Core.Tools.Npoi;
using Ac.Model.Enum;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The voucher import's template and the preview of an uploaded sheet, which need no database.
    /// </summary>
    public class ExcelImportTests
    {
        [Fact]
        public void VoucherTemplateListsTheImportColumnsInOrderAndMarksRequiredOnes()
        {
            // The template comes back as a stream, and using disposes it at the end of the test.
            using var stream = ObjConvertNew.CreateTemplate(ExcelImportType.Export_Voucher);
            var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
            var header = sheet.GetRow(0).Cells;

            Assert.Equal("会计分录", sheet.SheetName);
            Assert.Equal(new[] { "凭证日期", "凭证字", "凭证号", "附件数" }, header.Take(4).Select(c => c.StringCellValue));
            // Required headers are told apart by font colour. The voucher date is required and the
            // attachment count is not, so the colours of the first and fourth headers must differ.
            Assert.NotEqual(header[0].CellStyle.GetFont(sheet.Workbook).Color, header[3].CellStyle.GetFont(sheet.Workbook).Color);
        }

        [Fact]
        public void PreviewSkipsTheResultColumnAndBlankRows()
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();
            // The first column is the import-result column, which the preview drops. The third row
            // holds only blanks and a space, so it counts as empty. " 付款 " is trimmed.
            string[][] rows = { new[] { "导入结果", "摘要", "金额" }, new[] { "失败", " 付款 ", "12.5" }, new[] { "", " ", "" }, new[] { "", "收款", "3" } };
            for (int i = 0; i < rows.Length; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                    row.CreateCell(j).SetCellValue(rows[i][j]);
            }
            var stream = new MemoryStream();
            // The true argument keeps the MemoryStream open after writing. Without it, the
            // Position reset below and the read would fail on a closed stream.
            workbook.Write(stream, true);
            // The reader starts wherever the stream position is, so the stream is rewound after
            // writing.
            stream.Position = 0;

            var preview = ObjConvertNew.GetExcelDynamicsImportData(stream).data;

            // Kept columns get data fields numbered from column101. Here 摘要 is the first kept
            // column and 金额 the second.
            Assert.Equal(new[] { "摘要=column101", "金额=column102" }, preview.ExcelColumns.Select(c => $"{c.Caption}={c.DataField}"));
            Assert.Equal(2, preview.ExcelData.Rows.Count);
            // The blank row was skipped, so Rows[1] is the sheet's fourth row, the one with 收款 and
            // 3.
            Assert.Equal(("付款", "3"), (preview.ExcelData.Rows[0]["column101"], preview.ExcelData.Rows[1]["column102"]));
        }

        [Fact]
        public void PreviewReportsAGapInTheTitleRowAsABlankTitle()
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("摘要");
            // No cell 1 is created, so the title row has a gap between 摘要 and 金额.
            header.CreateCell(2).SetCellValue("金额");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("付款");
            var stream = new MemoryStream();
            workbook.Write(stream, true);
            stream.Position = 0;

            var result = ObjConvertNew.GetExcelDynamicsImportData(stream);

            // No preview data comes back; code is -1 and the message says a blank title was found
            // in the title row.
            Assert.Equal((-1, "检测到有标题行标题为空"), (result.code, result.message));
        }
    }
}
