using Galbenia.Web.Ajax;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo
{
    /// <summary>
    /// 综合定价规则单据主表
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class ComplexRuleForPriceEntity
    {
        /// <summary>
        /// 主单ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 规则编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 规则名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 关联的价格单的indexid
        /// </summary>
        public int PriceBillIndexID { get; set; }
        /// <summary>
        /// 会员相关配置标识
        /// </summary>
        public byte VipConfig { get; set; }
        /// <summary>
        /// 门店相关配置标识
        /// </summary>
        public byte StoresConfig { get; set; }
        /// <summary>
        /// 款式相关配置标识
        /// </summary>
        public byte KConfig { get; set; }
        /// <summary>
        /// 品牌相关配置标识
        /// </summary>
        public byte DConfig { get; set; }
        /// <summary>
        /// 供应商相关标识
        /// </summary>
        public byte EConfig { get; set; }
        /// <summary>
        /// 客户相关标识
        /// </summary>
        public byte BConfig { get; set; }
        /// <summary>
        /// 生效开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 生效结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 生效开始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 生效结束时间
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// 应用的时间范围
        /// </summary>
        public string PriceDay { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public byte State { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string Auditorname { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public string VaildDate { get; set; }
        /// <summary>
        /// See VaildDate
        /// </summary>
        public string VaildDateStr { get; set; }
        /// <summary>
        /// 作废人
        /// </summary>
        public int Vitiator { get; set; }
        /// <summary>
        /// 作废人姓名
        /// </summary>
        public string Vitiatorname { get; set; }
        /// <summary>
        /// 作废日期
        /// </summary>
        public string DeletedDate { get; set; }
        /// <summary>
        /// See Deletedate
        /// </summary>
        public string DeletedDateStr { get; set; }
        /// <summary>
        /// 关联的价格单编号
        /// </summary>
        public string billdate { get; set; }
        /// <summary>
        /// 建单日期
        /// </summary>
        public string CreateDate { get; set; }
        /// <summary>
        /// See Createdate
        /// </summary>
        public string CreateDateStr { get; set; }
        /// <summary>
        /// 会员会员折扣启用标志
        /// </summary>
        public byte VipDiscountEnable { get; set; }
        /// <summary>
        /// 往来单位折扣启用标识
        /// </summary>
        public byte BtypeDiscountEnable { get; set; }
        /// <summary>
        /// 附加折扣启用标识
        /// </summary>
        public byte AdditionalDiscountEnable { get; set; }
        /// <summary>
        /// 使用状态:1标识填写模式；2：标识预览模式
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 门店的SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 仓库名
        /// </summary>
        public string sFullName { get; set; }
        /// <summary>
        /// 6:按B方进行价格保存，0为按款式波段进行保存
        /// </summary>
        public int BillType { get;set; }
        /// <summary>
        /// 会员等级配置明细
        /// </summary>
        public List<Bas_PriceRule_VipConfig_Entity> detailsVIP { get; set; }
        /// <summary>
        /// 门店配置明细
        /// </summary>
        public List<Bas_PriceRule_StoresConfig_Entity> StoresConfigDetails { get; set; }

        /// <summary>
        /// 供应商配置明细
        /// </summary>
        public List<Bas_PriceRule_EConfig_Entity> detailsPRE { get; set; }
        /// <summary>
        /// 客户配置明细
        /// </summary>
        public List<Bas_PriceRule_BConfig_Entity> detailsBT { get; set; }
        /// <summary>
        /// 经销商配置明细
        /// </summary>
        public List<Bas_PriceRule_BConfig_Entity> detailsDealBT { get; set; }
        /// <summary>
        /// 款式配置明细
        /// </summary>
        public List<Bas_PriceRule_KConfig_Entity> detailsKT { get; set; }
        /// <summary>
        /// 市场配置明细
        /// </summary>
        public List<Bas_PriceRule_Stype_Entity> StypeDetails { get; set; }
        /// <summary>
        /// 规则价格项明细
        /// </summary>
        public List<Bas_PriceRule_Price_Entity> PriceDetails { get; set; }
    }
    /// <summary>
    /// 会员等级配置明细(表Bas_PriceRule_VipConfig)
    /// </summary>
    public class Bas_PriceRule_VipConfig_Entity
    {
        /// <summary>
        /// 会员等级ID（S_VIPTYPE）
        /// </summary>
        public int viptypeid { get; set; }
        /// <summary>
        /// 卡段拍头
        /// </summary>
        public string StartCardNum { get; set; }
        /// <summary>
        /// 卡段结尾
        /// </summary>
        public string EndCardNum { get; set; }
    }
    /// <summary>
    /// 门店配置明细(表TB_Bas_Stores_PriceRule)
    /// </summary>
    public class Bas_PriceRule_StoresConfig_Entity
    {
        /// <summary>
        /// MDID has no doc comment. It identifies the store row, and usercode and fullname below
        /// describe the same row.
        /// </summary>
        public int MDID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
    }
    /// <summary>
    /// 供应商配置明细(表Bas_PriceRule_EConfig)
    /// </summary>
    public class Bas_PriceRule_EConfig_Entity
    {
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 供应商层级
        /// </summary>
        public string typeId { get; set; }
        /// <summary>
        /// 供应商末级标识
        /// </summary>
        public int sonnum { get; set; }
        /// <summary>
        /// deleted is an int here, while the brand and partner entities use bool, so a mapping
        /// between them needs a conversion.
        /// </summary>
        public int deleted { get; set; }
    }
    /// <summary>
    /// 客户配置明细(表Bas_PriceRule_BConfig)
    /// </summary>
    public class Bas_PriceRule_BConfig_Entity
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 供应商层级
        /// </summary>
        public string typeId { get; set; }
        /// <summary>
        /// 供应商末级标识
        /// </summary>
        public int sonnum { get; set; }
        /// <summary>
        /// deleted is an int, as in the other rule detail rows. Its values pass through unchanged.
        /// </summary>
        public int deleted { get; set; }
    }
    /// <summary>
    /// 款式配置明细(表Bas_PriceRule_KConfig)
    /// </summary>
    public class Bas_PriceRule_KConfig_Entity
    {
        /// <summary>
        /// 款式ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 供应商层级
        /// </summary>
        public string typeId { get; set; }
        /// <summary>
        /// 供应商末级标识
        /// </summary>
        public int sonnum { get; set; }
        /// <summary>
        /// deleted is an int, as in the other rule detail rows. Its values pass through unchanged.
        /// </summary>
        public int deleted { get; set; }
    }
    /// <summary>
    /// 市场配置明细(表Bas_PriceRule_Stype)
    /// </summary>
    public class Bas_PriceRule_Stype_Entity
    {
        /// <summary>
        /// SID keys the market row. It is a separate value from the rule's own SID.
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
        /// <summary>
        /// 供应商层级
        /// </summary>
        public string typeId { get; set; }
        /// <summary>
        /// 供应商末级标识
        /// </summary>
        public int sonnum { get; set; }
        /// <summary>
        /// deleted is an int, as in the other rule detail rows.
        /// </summary>
        public int deleted { get; set; }
    }
    /// <summary>
    /// 规则价格项明细(表Bas_PriceRule_Price)
    /// </summary>
    public class Bas_PriceRule_Price_Entity
    {
        /// <summary>
        /// 价格项ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public string CID { get; set; }
    }

    /// <summary>
    /// 综合定价规则单据-入参
    /// </summary>
    public class LoadPriceRuleBillEntity
    {
        /// <summary>
        /// 规则
        /// </summary>
        public long billnumberid { get; set; }

    }
    /// <summary>
    /// 价格查询-入参
    /// </summary>
    public class LoadBillEntity
    {
        /// <summary>
        /// 规则
        /// </summary>
        public int Promoruleid { get; set; }
        /// <summary>
        /// 模式
        /// </summary>
        public string Oper { get; set; }
        /// <summary>
        /// PriceDetailid is kept as text. This type does no parsing or validation of it.
        /// </summary>
        public string PriceDetailid { get; set; }

    }
    /// <summary>
    /// 品牌价格单
    /// </summary>
    public class PriceBillEntity
    {
        /// <summary>
        /// Id of the price sheet. Details below holds its lines.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 价格单号
        /// </summary>
        public string Pricedatacode { get; set; }
        /// <summary>
        /// 价格单名称
        /// </summary>
        public string Pricedataname { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 是否按比例挣钱
        /// </summary>
        public byte IsRate { get; set; }
        /// <summary>
        /// 是否折扣
        /// </summary>
        public byte IsDiscount { get; set; }
        /// <summary>
        /// 是否自由定价
        /// </summary>
        public byte IsFreePrice { get; set; }
        /// <summary>
        /// 是否均价
        /// </summary>
        public byte IsUnitPrice { get; set; }
        /// <summary>
        /// Explain and Comment are free text with no length or content check in this type.
        /// </summary>
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// State has no doc comment. Flag below is the field labelled as status, so keep the two
        /// apart when mapping.
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { get; set; }
        /// <summary>
        /// 仓库ids
        /// </summary>
        public string Sids { get; set; }
        /// <summary>
        /// 仓库fullnames
        /// </summary>
        public string Sfullnames { get; set; }
        /// <summary>
        /// Details is not initialised, unlike the produce entities' lists. It is null on a new
        /// instance, so check it before iterating.
        /// </summary>
        public List<PriceDetailEntity> Details { get; set; }

    }
    /// <summary>
    /// 品牌价格单明细
    /// </summary>
    [EntityClass(LowerCaseKey =true)]
    public class PriceDetailEntity
    {
        /// <summary>
        /// ID identifies the line, and PriceBillIndexID links the line to its price sheet.
        /// </summary>
        public int ID { get; set; }
        public int PriceBillIndexID { get; set; }
        public byte State { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string datastate { get; set; }
        public int PID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string fullname { get; set; }
        public int ItemID { get; set; }
        public int Muid { get; set; }
        public int UID { get; set; }
        public byte pricestyle { get; set; }
        /// <summary>
        /// price, Discount, DiscountPrice, BeforeRetailPrice, Tax and TaxPrice are nullable, so an
        /// unset value stays null rather than 0. Nothing here derives one from another.
        /// </summary>
        public decimal? price { get; set; }
        public decimal? Discount { get; set; }
        public decimal? DiscountPrice { get; set; }
        public decimal? BeforeRetailPrice { get; set; }
        public decimal? Tax { get; set; }
        public decimal? TaxPrice { get; set; }
        public byte IsPriceControl { get; set; }
        public string comment { get; set; }
        public int Maker { get; set; }
        public string Makername { get; set; }
        public int Auditor { get; set; }
        public string Auditorname { get; set; }
        /// <summary>
        /// VaildDate, CreateDate and DeletedDate are strings, so formatting and parsing belong to
        /// the caller.
        /// </summary>
        public string VaildDate { get; set; }
        public string CreateDate { get; set; }
        public string DeletedDate { get; set; }
        public int Vitiator { get; set; }
        public string Vitiatorname { get; set; }
        public int ShowOrder { get; set; }
        public int RelativeID { get; set; }
        /// <summary>
        /// __rowIndex is stored as given. Nothing in this type sets it.
        /// </summary>
        public int __rowIndex { get; set; }
    }
}
