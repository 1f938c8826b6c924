using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    /// <summary>
    /// Header row of a price-response bill, mapped to Bill_AskResponsePriceIndex. BillNumberId is a
    /// database identity and primary key, so it is filled by the database on insert and should not
    /// be set by the caller for a new bill. Scalar properties map to columns; members marked
    /// IgnoreColumn are neither written nor read with this row and must be saved and loaded
    /// separately. Amounts prefixed with N are in the base currency, the others in the bill
    /// currency, and Rate links the two. Many totals are nullable so that an unset minimum or
    /// maximum is stored as null rather than as zero, which would read as a real limit. ImportType
    /// defaults to -999 rather than 0, so a row whose import type was never assigned can be told
    /// apart from one set to 0.
    /// </summary>
    [TableMapper("Bill_AskResponsePriceIndex")]
    public class PriceResponseBillEntity : IEntity
    {
        /// <summary>
        /// 单据流水号ID
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 对象ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 经营方式ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 联系人ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 报价类型
        /// </summary>
        public int ARType { get; set; }
        /// <summary>
        /// 价格有效起始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 价格有效截止日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 价格是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// 0：未完成 1：已完成
        /// </summary>
        public int IsDone { get; set; }
        /// <summary>
        /// 是否参与价格比较
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 是否终止 0：未终止 1：已终止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 承诺时间
        /// </summary>
        public DateTime BillTime { get; set; }
        /// <summary>
        /// 可用优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 发单本位币金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 单据本位币金额汇总最大值。
        /// </summary>
        public decimal? NMaxTotal { get; set; }
        /// <summary>
        /// 单据本位币金额汇总最小值。
        /// </summary>
        public decimal? NMinTotal { get; set; }
        /// <summary>
        /// 单据金额汇总最大值。
        /// </summary>
        public decimal? MaxTotal { get; set; }
        /// <summary>
        /// 单据金额汇总最小值。
        /// </summary>
        public decimal? MinTotal { get; set; }
        /// <summary>
        /// 单据订货数量汇总最小值。
        /// </summary>
        public decimal? MinTotalQty { get; set; }
        /// <summary>
        /// 单据订货数量汇总最大值。
        /// </summary>
        public decimal? MaxTotalQty { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary>
        public FeePayType FeePayType { get; set; }
        /// <summary>
        /// 费用总计
        /// </summary>
        public decimal? TotalFee { get; set; }
        /// <summary>
        /// 本位币费用总计
        /// </summary>
        public decimal? NTotalFee { get; set; }

        /// <summary>
        /// Detail lines are held here only in memory. Each line carries BillNumberID, which must
        /// match this header's BillNumberId, because the link is kept only through that value.
        /// </summary>
        [IgnoreColumn]
        public List<PriceResponseBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 单据自定义栏位索引表。
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义栏位表。
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 费用账户自定义栏位表。
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        /// <summary>
        /// 单据账号操作表。
        /// </summary>
        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// 费用明细
        /// </summary>
        [IgnoreColumn]
        public List<PriceResponseFeeDetailEntity> FeeDetails { get; set; }

        /// <summary>
        /// 导入方式
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
