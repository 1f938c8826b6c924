using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;


namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos
{
    /// <summary>
    /// Row type for the individual items of the bill, mapped by name from
    /// CombinationOrderBillDetailEntity, with lower-case keys for the client. Beyond the members it
    /// shares with CombinationOrderBillDetailCombineOutput, it adds batch data (GoodsNumber,
    /// ProduceDate, ValidDate), Serial, FromCombinePID and OrderBillID. It also has a full set of
    /// Reach amounts (ReachFloatQty and the discount and tax totals in both currencies), while the
    /// combined row has only ReachTotal and ReachTaxTotal.
    /// </summary>
    [CreateMapFrom(typeof(CombinationOrderBillDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationOrderBillDetailOutput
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
        /// 浮动数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 含折扣价金额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }
        /// <summary>
        /// 含折扣外币金额
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }
        /// <summary>
        /// 含税外币金额
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 订单子表主键ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// A per-row bill type, separate from the header's BillType. The combined row type has no
        /// such member, so only item rows carry it.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName { get; set; }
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
        /// 规则核心字段 申请单单据类型 用于查询申请单
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源申购或询价
        /// </summary>
        public long RequestBillNumberID { get; set; }
        /// <summary>
        /// Int partner of RequestBillNumberID. It must be set together with that member, in the
        /// same way as FromBillNumberID and FromBillID.
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        /// Long bill number ID for the ask-type source. It is paired with AskBillID and mirrors the
        /// same member on the combined row.
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// Int partner of AskBillNumberID. It stays 0 when the row has no such source, because
        /// neither member is nullable.
        /// </summary>
        public int AskBillID { get; set; }


        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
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
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 引用数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 计划单库位
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// Display name for CargoID, which is null when the entity has none. The combined row type
        /// carries the same member under the same name.
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// Free-text member shared by name with the combined row type. No values are enforced here.
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// Int ordering value for the row. Rows left unset all share 0, so they tie when sorted by
        /// this member alone.
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 来源于组合单商品索引
        /// </summary>
        public string FromCombineIndex { get; set; }

        /// <summary>
        /// 子项组合单：组合商品ID
        /// </summary>
        public int FromCombinePID { get; set; }

        /// <summary>
        /// 修订字
        /// </summary>
        public string RedWord { get; set; }

        /// <summary>
        /// Decimal rather than int, so it can hold fractional quantities like the other quantity
        /// members. Only the item row type has it.
        /// </summary>
        public decimal LockNumber { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 订单对应子表ID
        /// </summary>
        public int OrderBillID { get; set; }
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
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }


        /// <summary>
        /// Same pair as on the combined row type. 0 is the only signal the client gets that no
        /// detail applied.
        /// </summary>
        public int PriceDetailID { get; set; }
        /// <summary>
        /// Partner of PriceDetailID. Both members are declared in both row types, so a change to
        /// one should be made to both classes.
        /// </summary>
        public int PriceRuleID { get; set; }

    }
}
