using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using BillBase_IndexModel = TelriDor.Web.Models.Bill.BillBase_IndexModel;
using BillBase_DetailModel = TelriDor.Web.Models.Bill.BillBase_DetailsModel;

namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos
{
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;

    /// <summary>
    /// 付款单（主表）
    /// </summary>
    [CreateMapFrom(typeof(PaymentBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PaymentBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 单据主索引
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 从哪里来
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// Attachment indicator. Its values come from the query entity.
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 客户内码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来客户内码
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 经办人内码
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 优惠内码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 币别内码
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 金额合计（本位币）
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 金额合计（单据币）
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 折扣金额（本位币）
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 折扣金额（单据币）
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 外配差异
        /// </summary>
        public decimal Nfppreferencemoney { get; set; }

        /// <summary>
        /// 账期天数
        /// </summary>
        public int Period { get; set; }


        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// Red-reversal mark. The details and write-off rows carry the same mark.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年初单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 科目内码
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 应收应付发生额内码
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 全称（SM_Supplier）
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 往来客户名称
        /// </summary>
        public string DealbName { get; set; }

        /// <summary>
        /// 全称（SM_Department）
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 全称（BD_Business）
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 科目名称（AM_Account）
        /// </summary>
        public string ArapacidName { get; set; }

        /// <summary>
        /// 记账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 初始余额类型,0:常规 2:供应商 3:客户 4员工
        /// </summary>
        public int IsAssetInit { get; set; }

        /// <summary>
        /// Multiple-account split. It uses the same entity type as on input, so a loaded bill can
        /// be posted back unchanged.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据子表
        /// </summary>
        public List<PaymentBillDetailOutput> Details { get; set; }

        /// <summary>
        /// Bill-level write-offs. Here the name is PascalCase, while the input model calls it
        /// billDetails. With LowerCaseKey the serialized key is lower case either way.
        /// </summary>
        public List<CompleteTotalByBillOutput> BillDetails { get; set; }

        /// <summary>
        /// Goods-line write-offs, matched by name to the query entity's collection.
        /// </summary>
        public List<CompleteTotalByGoodsOutput> GoodsDetails { get; set; }

        /// <summary>
        /// 应收、应付转入金额
        /// </summary>
        public decimal NAPTotal { get; set; }

        /// <summary>
        /// 预收、预付转入金额
        /// </summary>
        public decimal NPreAPTotal { get; set; }


        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 付款单（子表）
    /// </summary>
    [CreateMapFrom(typeof(PaymentBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class PaymentBillDetailOutput : BillBase_DetailModel
    {

        /// <summary>
        /// 科目内码
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 科目编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 团号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        /// <summary>
        /// 单据编号
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;

        /// <summary>
        /// 源单号
        /// </summary>
        public string OrderBillCode { get; set; }

        /// <summary>
        /// 收付金额（本位币）
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 外币收付金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }
    }

    /// <summary>
    /// 核销往来
    /// </summary>
    [CreateMapFrom(typeof(CompleteTotalByGoodsOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CompleteTotalByGoodsOutput
    {
        /// <summary>
        /// 付款内码
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 核销往来
        /// </summary>
        public long GoodsBillNumberID { get; set; }

        /// <summary>
        /// 核销付款
        /// </summary>
        public long MoneyBillNumberID { get; set; }

        /// <summary>
        /// 往来单据内码
        /// </summary>
        public int GoodsBillID { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string Billdate { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 品牌内码
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 0=无水线，1=数量、金额，2=大货品牌
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 编码（BD_GOODS）
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// Handler name for the goods write-off row, shown alongside EUserCode.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 名称（BD_GOODS）
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 本位币未税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 核销金额（本位币）
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 核销金额（单据币）
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 未核销数量
        /// </summary>
        public decimal UnCompleteQty { get; set; }

        /// <summary>
        /// 未核销金额（本位币）
        /// </summary>
        public decimal NUnCompleteTotal { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 往来单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Handler id behind EFullName and EUserCode.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经办人代码
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 币别内码
        /// </summary>
        public int CID { get; set; }


    }

    /// <summary>
    /// 核销往来
    /// </summary>

    [CreateMapFrom(typeof(CompleteTotalByBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CompleteTotalByBillOutput
    {
        /// <summary>
        /// 往来单据的主索引，系统生成
        /// </summary>
        public long GoodsBillNumberID { get; set; }

        /// <summary>
        /// 付款单据的主索引，系统生成
        /// </summary>
        public long MoneyBillNumberID { get; set; }

        /// <summary>
        /// Row id of the write-off record. With LowerCaseKey it is exposed as the key id.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string Billdate { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单位内码
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Name belonging to SID.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// Handler id. Display uses EUserCode and EFullName.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经办人代码
        /// </summary>
        public string EUserCode { get; set; }
        /// <summary>
        /// Handler name.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 币别内码
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// Currency name for CID.
        /// </summary>
        public string CFullName { get; set; }


        /// <summary>
        /// Total of the written-off bill in bill currency.
        /// </summary>
        public decimal NTotalMoney { get; set; }


        /// <summary>
        /// Amount already received or paid in, in bill currency.
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// Amount already charged off, in bill currency.
        /// </summary>
        public decimal NChargeoffTotal { get; set; }

        /// <summary>
        /// Invoiced amount in bill currency.
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// Discount in bill currency. Together with the amounts above it gives the context for
        /// NUnCompleteTotal. The formula itself lives in the query that fills this row.
        /// </summary>
        public decimal NPreferenceMoney { get; set; }


        /// <summary>
        /// 未核销金额
        /// </summary>
        public decimal NUnCompleteTotal { get; set; }

        /// <summary>
        /// 核销金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 发票折抵
        /// </summary>
        public decimal Nfppreferencemoney { get; set; }


        /// <summary>
        /// 往来单号
        /// </summary>
        public int GoodsBillID { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年初单据
        /// </summary>
        public string ifyearbill { get; set; }

        /// <summary>
        /// 往来单据类型
        /// </summary>
        public int BillType { get; set; }


        /// <summary>
        /// 往来客户名称
        /// </summary>
        public string DealbName { get; set; }

        /// <summary>
        /// 标识位
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// Member id. Zero when the query returns no member, since the type is not nullable.
        /// </summary>
        public int VipID { get; set; }
        /// <summary>
        /// Customer id of the written-off bill.
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// Counterpart customer id. Its name is DealbName.
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// Reconciliation flag, typed as a string here although the input model types it as bool.
        /// Keep that in mind when copying values from output to input.
        /// </summary>
        public string IsCheckAccount { get; set; }

    }
}
