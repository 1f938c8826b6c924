using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;


namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos
{
    /// <summary>
    /// Filled from CombinationOrderBillEntity through the Galbenia AutoMapper map, which matches
    /// members by name. Renaming a property here, or on the entity, silently leaves it at its
    /// default value (0, false or null) in the output rather than failing. The EntityClass
    /// attribute asks for lower-case keys, so the web client reads these members by their
    /// lower-cased names. Changing the casing of a name here does not change what the client sees,
    /// but renaming does.
    /// </summary>
    [CreateMapFrom(typeof(CombinationOrderBillEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationOrderBillOutput
    {
        /// <summary>
        /// 申购订单流水
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 多账户
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 账户类型
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 账户类型名称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 采购员（子表主导）
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 采购员名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 订单日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 申购日期（联合日期）
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string Billcode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public string LastUpdateTime { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 折让
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 整单税额
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int BillStatus { get; set; }
        /// <summary>
        /// 送货方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运单号（动态运单信息）
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 件数编号（运单信息采用字符拼接方式）
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式（运单信息采用字符拼接方式）
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 承运方
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 承运方（客户名称）
        /// </summary>
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// 0未审核，1已审核，2审核中
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 所属部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 是否允许折让
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 到期日类型（1：指定日期  2：按月 3:按日）
        /// </summary>
        public string DelayType { get; set; }
        /// <summary>
        /// 超期时间
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 超期日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        ///  关联的申请单的billnumberid
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 计划单定金
        /// </summary>
        public decimal Deposit { get; set; }
        /// <summary>
        /// 计划单定金
        /// </summary>
        public decimal NDeposit { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 原单价调整方案索引
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 经办人ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 经办人名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 入账金额
        /// </summary>
        public decimal TotalinMoney { get; set; }

        /// <summary>
        /// 外币入账金额
        /// </summary>
        public decimal NTotalinMoney { get; set; }

        /// <summary>
        /// 用于判断是否是审核时候的单据，便于缓存
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 多账户金额类型
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Carried as a plain int, like the other ID members. When the entity has no matching
        /// value, the client receives 0 rather than null.
        /// </summary>
        public int VipId { set; get; }

        /// <summary>
        /// 是否中止
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否关联
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// Sits beside IsGoodsBillRefer and has the same bool shape. Only the header carries this
        /// member; neither row type has it, so any per-row check must use IsGoodsBillRefer.
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 是否结单
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 是否修改已审核单据
        /// </summary>
        public bool ModifyAuditBill { get; set; }

        /// <summary>
        /// 订单组合商品子表
        /// </summary>
        public List<CombinationOrderBillDetailCombineOutput> DetailsCombination { get; set; }
        /// <summary>
        /// 订单商品子表
        /// </summary>
        public List<CombinationOrderBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义数据
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义明细集合
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Row type for the combined-item sub-table, mapped by name from
    /// CombinationOrderBillDetailCombineEntity. It uses the same lower-case key rule as the header.
    /// Many members repeat those of CombinationOrderBillDetailOutput with the same names and types,
    /// so code that fills or reads both row kinds can treat those members alike. A rename in one
    /// class should be matched in the other.
    /// </summary>
    [CreateMapFrom(typeof(CombinationOrderBillDetailCombineEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationOrderBillDetailCombineOutput
    {

        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据流水号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 订单子表主键ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 行选中状态
        /// </summary>
        public bool Checked { get; set; }
        /// <summary>
        /// 团号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 已通过申购数量
        /// </summary>
        public decimal PassQty { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 修订字
        /// </summary>
        public string RedWord { get; set; }

        /// <summary>
        /// 员工（子表主导）
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 申请单流水号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 规则核心字段 申请单ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 已报订单金额
        /// </summary>
        public decimal ReachTotal { get; set; }
        /// <summary>
        /// Tax-inclusive counterpart of ReachTotal. Unlike the item row type, this type has no
        /// ReachNTaxTotal, so a client reading the foreign-currency value must not expect it here.
        /// </summary>
        public decimal ReachTaxTotal { get; set; }


        /// <summary>
        /// 来源申购或询价
        /// </summary>
        public long RequestBillNumberID { get; set; }
        /// <summary>
        /// Int partner of RequestBillNumberID. This follows the same pairing as FromBillNumberID
        /// and FromBillID: a long bill number ID plus an int ID. Both members must be set together,
        /// or a lookup by the pair finds nothing.
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        /// Long bill number ID for the ask-type source. It is paired with AskBillID just as the
        /// Request members are paired.
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// Int partner of AskBillNumberID. When a row did not come from this source, both members
        /// stay at 0, since neither type is nullable.
        /// </summary>
        public int AskBillID { get; set; }


        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 本位币单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 外币单价
        /// </summary>
        public decimal NPrice { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 外币金额
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 含折扣本位单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 含折扣外币单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 含折扣本位币金额
        /// </summary>
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 含折扣外币金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 含税本位单价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 含税外币单价
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 含税本位币金额
        /// </summary>
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 含税外币金额
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 含税折扣本位币金额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 含税折扣外币金额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 批量ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 批量单位名称
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 是否批发单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 批量数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 转换系数
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 单位描述
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 批量本位币单价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 批量外币单价
        /// </summary>
        public decimal NMPrice { get; set; }
        /// <summary>
        /// 含权量本位单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 含权量外币单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// 含税本位单价
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 含税外币单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }


        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动转化系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动描述
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 子项组合商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 子项组合商品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 子项商品类型
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 组合成本
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 顺序号
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 引用数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 是否中止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 中止原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 是否关联
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 是否结单
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 计划单库位
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// Display name for CargoID, following the same ID-plus-name pattern as KID/KFullName and
        /// SID/SFullName. It is null when the entity supplies no name.
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// Carried as free text. Nothing in this class restricts its values.
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// Int ordering value for the row. Rows that the entity leaves unset all get 0, so sorting
        /// by this member alone does not give them a stable order.
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 来源于组合单商品索引
        /// </summary>
        public string FromCombineIndex { get; set; }

        /// <summary>
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }


        /// <summary>
        /// Kept together with PriceRuleID, and both are plain ints. A value of 0 is all the client
        /// gets when no rule applied, so 0 cannot also be used as a real ID.
        /// </summary>
        public int PriceDetailID { get; set; }
        /// <summary>
        /// Partner of PriceDetailID. Keep the two in step when adding or renaming, because the item
        /// row type declares the same pair.
        /// </summary>
        public int PriceRuleID { get; set; }
    }

}
