/*
 * Describes one bill field for print layout: its identity (BillType, FieldID, FieldName,
 * FieldTitle), its grouping, default and minimum lengths for small and large fonts, and flags for
 * bar codes, money and styling. PrintStyleOfBillFieldModel groups these fields into Header, Body
 * and Footer lists.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    /// <summary>
    /// BillFieldModel
    /// </summary>
    public class BillFieldModel
    {

        public int Length { get; set; }

        public string FieldTeam { get; set; }

        public bool InnerRow { get; set; }

        public string BillType { get; set; }

        public string FieldID { get; set; }

        public string FieldName { get; set; }

        public string FieldTitle { get; set; }

        public bool SupportMultiple { get; set; }

        public bool BarCodeTag { get; set; }

        public bool MoneyTag { get; set; }

        /// <summary>
        /// This is the only member with a default, "Lower" when unset; every other member starts as
        /// null, false or 0.
        /// </summary>
        public string MoneyUpper { get; set; } = "Lower";

        public int PrintType { get; set; }

        public int OnlyPrintTitle { get; set; }

        public int SupportPrintType { get; set; }

        public int SmallFontDefaultLength { get; set; }

        public int SmallFontMinLength { get; set; }

        public int LargeFontDefaultLength { get; set; }

        public int LargeFontMinLength { get; set; }

        public string Font { get; set; }

        public bool Bold { get; set; }

        public bool Underline { get; set; }

        public string Layout { get; set; }

        public bool BarCode { get; set; }

        public bool BaseBarCode { get; set; }
    }
}
