/*
 * Carries the inner-side data of bundled goods through whole-bill import as plain settable
 * properties, with no logic or checks. WholePacketBillModel adds _In detail fields to the base
 * bill row, and WholePacketUserDefineBill adds _In custom-field slots to the base custom-field
 * set. The two classes are separate, so filling one leaves the other untouched. Neither is marked
 * Serializable, unlike the expense and receipt models.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model.WholeInfo;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// Bundled goods detail: each *_In property holds the inner-side counterpart of a base field,
    /// and KtypeInfoSon holds a separate warehouse text.
    /// </summary>
    public class WholePacketBillModel : WholeBillModel
    {
        public string KtypeInfoSon { get; set; }
        public string KtypeInfoSon_In { get; set; }
        public string ErrorMsg_In { get; set; }
        public string KtypeInfo_In { get; set; }
        public string CargoInfo_In { get; set; }
        public string PtypeInfo_In { get; set; }
        public string ItemInfo_In { get; set; }
        /// <summary>
        /// Dates are kept as the imported text, not DateTime, so nothing here checks their format
        /// and an invalid date stays as text until something converts it.
        /// </summary>
        public string ProduceDate_In { get; set; }
        public string ValidDate_In { get; set; }
        public string GoodsNumber_In { get; set; }
        public string BoomType_In { get; set; }
        public string UnitInfo_In { get; set; }
        /// <summary>
        /// Plain int, so an unset value defaults to 0 instead of null.
        /// </summary>
        public int IsbasicUnit_In { get; set; }
        /// <summary>
        /// Quantities, prices and rates are nullable, so a blank cell stays null and can be told
        /// apart from an explicit 0, unlike IsbasicUnit_In.
        /// </summary>
        public decimal? MQty_In { get; set; }
        public decimal? FloatQTY_In { get; set; }
        public string ReachDate_In { get; set; }
        public decimal? PriceInfo_In { get; set; }
        public decimal? DiscountExc_In { get; set; }
        public decimal? TaxExc_In { get; set; }
        /// <summary>
        /// The gift flag stays as the imported text rather than a bool, so any yes/no reading is
        /// left to the code that uses it.
        /// </summary>
        public string IsgiftInfo_In { get; set; }
        public string Serial_In { get; set; }
        public string Remarks1_In { get; set; }
        public string Remarks2_In { get; set; }
        public string Remarks_In { get; set; }
        public decimal? NTotalFee_In { get; set; }
    }
    /// <summary>
    /// Inner-side custom fields for bundled goods, with the same slot types as
    /// WholeUserDefineIndex_In: text for 1-15, decimals for 16-25, names only for 26-30, and no
    /// slot 31.
    /// </summary>
    public class WholePacketUserDefineBill : WholeUserDefineBill
    {
        public string BillDIY_Ud1_In { get; set; }
        public string BillDIY_Ud2_In { get; set; }
        public string BillDIY_Ud3_In { get; set; }
        public string BillDIY_Ud4_In { get; set; }
        public string BillDIY_Ud5_In { get; set; }
        public string BillDIY_Ud6_In { get; set; }
        public string BillDIY_Ud7_In { get; set; }
        public string BillDIY_Ud8_In { get; set; }
        public string BillDIY_Ud9_In { get; set; }
        public string BillDIY_Ud10_In { get; set; }
        public string BillDIY_Ud11_In { get; set; }
        public string BillDIY_Ud12_In { get; set; }
        public string BillDIY_Ud13_In { get; set; }
        public string BillDIY_Ud14_In { get; set; }
        public string BillDIY_Ud15_In { get; set; }
        public decimal? BillDIY_Ud16_In { get; set; }
        public decimal? BillDIY_Ud17_In { get; set; }
        public decimal? BillDIY_Ud18_In { get; set; }
        public decimal? BillDIY_Ud19_In { get; set; }
        public decimal? BillDIY_Ud20_In { get; set; }
        public decimal? BillDIY_Ud21_In { get; set; }
        public decimal? BillDIY_Ud22_In { get; set; }
        public decimal? BillDIY_Ud23_In { get; set; }
        public decimal? BillDIY_Ud24_In { get; set; }
        public decimal? BillDIY_Ud25_In { get; set; }
        /// <summary>
        /// Slots 26-30 keep only full-name text here, while the expense and receipt detail models
        /// hold decimal? BillDIY_Ud26-30, so values cannot be assigned across directly.
        /// </summary>
        public string BillDIYFullname_Ud26_In { get; set; }
        public string BillDIYFullname_Ud27_In { get; set; }
        public string BillDIYFullname_Ud28_In { get; set; }
        public string BillDIYFullname_Ud29_In { get; set; }
        public string BillDIYFullname_Ud30_In { get; set; }
        /// <summary>
        /// Slot 32 is a string, so unlike the int slot 31 in WholeBillModelExpense it reads as
        /// null, not 0, when nothing was set.
        /// </summary>
        public string BillDIY_Ud32_In { get; set; }
    }
}
