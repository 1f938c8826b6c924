/*
 * Holds one detail row of a price-adjustment Excel import. It carries the raw cell text, resolved
 * ids and names, prices before and after adjustment, and user-defined column slots. Because it
 * implements IExcelUserDefineDetailsAgreeOn, Bill.CustomDataDeal can read its cells and write
 * ErrMsg and the BillDIY_ properties back onto it.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.AdPrice
{
    /// <summary>
    /// LowerCaseKey is set to true; Bill.CustomDataIni looks up text, number and base-info cells by
    /// Prefix plus the lower-cased column name.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AdjustPriceDetailModel : GridRowDataEntity, IImportBaseModel, IBillDetailsIDAgreeOn, IExcelUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// 行Id
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// 多个辅计量单位的组合值
        /// </summary>
        public string MUnitInfo { get; set; }
        public string CustomerCode { get; set; }

        /// <summary>
        /// 辅计量单位
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
        /// <summary>
        /// 低于最低调价价格对象
        /// </summary>
        public PrePriceDto Prepricemodel { get; set; }
        /// <summary>
        /// 物料单位编码
        /// </summary>
        public string MunitCode { get; set; }
        public string PBuserCode { get; set; }
        public int PBuserCodeId { get; set; }
        public string PBfullname { get; set; }
        public string PBstandard { get; set; }
        public string PBtype { get; set; }
        /// <summary>
        /// These dates are kept as text, so they hold whatever the cell held until something
        /// converts them; Bill.IsDate accepts year-month-day with -, / or . separators.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string ReachDate { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public System.Nullable<decimal> beforeprice { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>
        public System.Nullable<decimal> adrate { get; set; }
        /// <summary>
        /// 调后价格
        /// </summary>
        public System.Nullable<decimal> afterprice { get; set; }
        /// <summary>
        /// 调前金额
        /// </summary>
        public System.Nullable<decimal> beforetotal { get; set; }
        /// <summary>
        /// 调后金额
        /// </summary>
        public System.Nullable<decimal> aftertotal { get; set; }
        /// <summary>
        /// 金额差
        /// </summary>
        public System.Nullable<decimal> changetotal { get; set; }
        public int RulePrice { get; set; }
        /// <summary>
        /// 价格调整类型
        /// </summary>
        public int AdJustType { get; set; }
        /// <summary>
        /// 费用项导入列的结构成本价
        /// </summary>
        public System.Nullable<decimal> GoodsCostPrice { get; set; }
        /// <summary>
        /// 费用项导入列的费用顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 自编编号
        /// </summary>
        public string GoodsNumber { get; set; }
        public string PTypeInfo { get; set; }
        public string KTypeInfo { get; set; }
        /// <summary>
        /// 导入的物料的货位的信息(名称或者编码)
        /// </summary>
        public string CargoInfo { get; set; }
        public string ItemInfo { get; set; }
        /// <summary>
        /// 费用合计
        /// </summary>
        public System.Nullable<decimal> NFeeTotal { get; set; }
        /// <summary>
        /// Nullable like the other prices here, so an unset value stays null instead of reading as
        /// zero.
        /// </summary>
        public System.Nullable<decimal> PriceInfo { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Ud1–Ud32 are plain string slots for the user-defined columns. Declaring 26–32 first has
        /// no effect, since properties are found by name.
        /// </summary>
        public string Ud26 { get; set; }
        public string Ud27 { get; set; }
        public string Ud28 { get; set; }
        public string Ud29 { get; set; }
        public string Ud30 { get; set; }
        public string Ud31 { get; set; }
        public string Ud32 { get; set; }
        public string Ud1 { get; set; }
        public string Ud2 { get; set; }
        public string Ud3 { get; set; }
        public string Ud4 { get; set; }
        public string Ud5 { get; set; }
        public string Ud6 { get; set; }
        public string Ud7 { get; set; }
        public string Ud8 { get; set; }
        public string Ud9 { get; set; }
        public string Ud10 { get; set; }
        public string Ud11 { get; set; }
        public string Ud12 { get; set; }
        public string Ud13 { get; set; }
        public string Ud14 { get; set; }
        public string Ud15 { get; set; }
        public string Ud16 { get; set; }
        public string Ud17 { get; set; }
        public string Ud18 { get; set; }
        public string Ud19 { get; set; }
        public string Ud20 { get; set; }
        public string Ud21 { get; set; }
        public string Ud22 { get; set; }
        public string Ud23 { get; set; }
        public string Ud24 { get; set; }
        public string Ud25 { get; set; }

        /// <summary>
        /// SerialLength and IfSerial are ints and default to 0 when never set.
        /// </summary>
        public int SerialLength { get; set; }
        public int IfSerial { get; set; }
        public string PriceSource { get; set; }
        public bool IsBaseUnitID { get; set; }
        public string MUnit { get; set; }
        public string Unit { get; set; }
        public string MUnitMsg { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string Remarks { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// Not nullable, unlike the adjustment prices: an unset ReferCostPrice reads as 0 rather
        /// than null, so a real zero can't be told apart from missing.
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// BillNumberID is a long, while ID and the other ids here are int.
        /// </summary>
        public long BillNumberID { get; set; }
        public int InOrOut { get; set; }

        /// <summary>
        /// CustomDataDeal writes to "BillDIY_" + DataFieldName. The int? slots 26–31, paired with
        /// the BillDIYFullname_ strings below, match the shape of its base-info output: an int id
        /// plus a full name.
        /// </summary>
        public Nullable<Int32> BillDIY_Ud26 { get; set; }
        public Nullable<Int32> BillDIY_Ud27 { get; set; }
        public Nullable<Int32> BillDIY_Ud28 { get; set; }
        public Nullable<Int32> BillDIY_Ud29 { get; set; }
        public Nullable<Int32> BillDIY_Ud30 { get; set; }
        public Nullable<Int32> BillDIY_Ud31 { get; set; }
        /// <summary>
        /// String slots for text results; CustomDataDeal writes text values only after they pass
        /// its 1000-character and forbidden-character checks.
        /// </summary>
        public String BillDIY_Ud32 { get; set; }
        public String BillDIY_Ud1 { get; set; }
        public String BillDIY_Ud2 { get; set; }
        public String BillDIY_Ud3 { get; set; }
        public String BillDIY_Ud4 { get; set; }
        public String BillDIY_Ud5 { get; set; }
        public String BillDIY_Ud6 { get; set; }
        public String BillDIY_Ud7 { get; set; }
        public String BillDIY_Ud8 { get; set; }
        public String BillDIY_Ud9 { get; set; }
        public String BillDIY_Ud10 { get; set; }
        public String BillDIY_Ud11 { get; set; }
        public String BillDIY_Ud12 { get; set; }
        public String BillDIY_Ud13 { get; set; }
        public String BillDIY_Ud14 { get; set; }
        public String BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Typed decimal?, though CustomDataDeal passes the validated number as the original
        /// string, not as the parsed decimal.
        /// </summary>
        public Nullable<Decimal> BillDIY_Ud16 { get; set; }
        public Nullable<Decimal> BillDIY_Ud17 { get; set; }
        public Nullable<Decimal> BillDIY_Ud18 { get; set; }
        public Nullable<Decimal> BillDIY_Ud19 { get; set; }
        public Nullable<Decimal> BillDIY_Ud20 { get; set; }
        public Nullable<Decimal> BillDIY_Ud21 { get; set; }
        public Nullable<Decimal> BillDIY_Ud22 { get; set; }
        public Nullable<Decimal> BillDIY_Ud23 { get; set; }
        public Nullable<Decimal> BillDIY_Ud24 { get; set; }
        public Nullable<Decimal> BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Receive the "fullname" column of the matched base-info row, or "" when that column is
        /// missing, next to the id written to the matching BillDIY_ slot.
        /// </summary>
        public String BillDIYFullname_Ud26 { get; set; }
        public String BillDIYFullname_Ud27 { get; set; }
        public String BillDIYFullname_Ud28 { get; set; }
        public String BillDIYFullname_Ud29 { get; set; }
        public String BillDIYFullname_Ud30 { get; set; }
        public String BillDIYFullname_Ud31 { get; set; }
    }
}
