using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos
{
    /// <summary>
    /// Outbound view of a saved bill, built from CombinationSaleBillEntity through CreateMapFrom,
    /// and sent with lowercase keys because of EntityClass(LowerCaseKey = true), so a client must
    /// read billcode and not BillCode. Most IDs and amounts are plain int or decimal here while
    /// they are nullable on the input side, so a null stored value reaches the client as 0 and the
    /// client cannot tell "not set" from zero. InvoiceMoney, NInvoiceMoney and AlertDay stay
    /// nullable and can come back null. ImportType and AlertDay start at -999 and 9999, so they
    /// read as those values when the mapping does not overwrite them. Lines come back as separate
    /// bundle and item lists, and custom fields as entity types rather than the input DTOs.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(CombinationSaleBillEntity))]
    public class CombinationSaleBillOutput
    {
        /// <summary>
        /// 单据流水ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// Opening-bill marker copied from the entity; it is a plain bool on both the input and
        /// output types.
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// Bill type enum carried unchanged from the entity.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 出货仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 出货仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 交货方式
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 交货方式名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 经销商
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 经销商全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 成交单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 成交单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 往来类型
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 往来类型
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 原始单位总价
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 折扣单位总价
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 已完成原币总金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已完成本位币总金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 实际出库原币金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 实际出库本位币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 优惠总金额（原币）
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠总金额（本位币）
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 已完成未结算货额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// Original-currency counterpart of NChargeOffTotal; a null stored value reads as 0.
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 结算反抛结转ID(fs_bt_AccountsReceivable)
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 结算反抛结转
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// Tax rate as a plain decimal; a tax that was null on input reaches the client as 0.
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 收款单分类
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 课目ID
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 生成的单据数目
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 是否多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 账户类型ID
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 源单流水号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 折扣金额（原币）
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 折扣金额（本位币）
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣金额（原币）
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣金额（本位币）
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 税额（原币）
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税额（本位币）
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// Header draft flag returned with the saved bill.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 1=修改时删除重审2=修改时不删除重审
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Returned as stored; on the input type it also defaults to 0 when the client omits it.
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 单据核销金额
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// (1=原始2=红冲3=清空)
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 清空日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime CreateDate { get; set; }
       
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 承运单位
        /// </summary>
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 承运单位名称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 发票是否联动
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 发票金额(原币)
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 发票金额(本位币)
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 初始订单是否已生成销货单
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 预计交货期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 交货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 价格方案数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 过期比例
        /// </summary>
        public int? AlertDay { get; set; } = 9999;

        /// <summary>
        /// 明细套项单据自定义项
        /// </summary>
        public List<CombinationSaleBillDetailCombineOutput> DetailsCombination { get; set; }

        /// <summary>
        /// 明细货品及套项子货品的货物信息
        /// </summary>
        public List<CombinationSaleBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表身
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    } 
}
