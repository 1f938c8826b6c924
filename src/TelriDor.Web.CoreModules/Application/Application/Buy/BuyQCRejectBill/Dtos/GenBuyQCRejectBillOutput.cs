using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos
{
    /// <summary>
    /// 生成拒收单输入接口
    /// </summary>
    [Serializable]
    public class GenBuyQCRejectBillInput
    {
        public int BillType { get; set; }

        public int GenType { get; set; }
        /// <summary>
        /// Flag kept apart from GenType; its values are not checked here.
        /// </summary>
        public int GenBillIsPass { get; set; }
        /// <summary>
        /// 生成单据范围
        /// </summary>
        public string GenScope { get; set; }

        public int GridCount { get; set; }

        public bool Record { get; set; }

        public string PageID { get; set; }

        public int BID { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string BFullName { get; set; }

        public int KID { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }
        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public List<GenBuyQCRejectBillDetail> Details { get; set; }

    }
    /// <summary>
    /// One selected source row, named by its bill number, row ID and failed-inspection ID.
    /// </summary>
    [Serializable]
    public class GenBuyQCRejectBillDetail
    {
        public long BillNumberID { get; set; }

        public int ID { get; set; }

        public int FailType { get; set; }

        /// <summary>
        /// Becomes FromFailBillID on the generated row, which the save check uses to block
        /// duplicate rejections.
        /// </summary>
        public int FailBillID { get; set; }

        public string BillCode { get; set; }

    }

    /// <summary>
    /// 生成拒收单输出接口
    /// </summary>

    public class GenBuyQCRejectBillOutput: BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// 拒收类型
        /// 10 采购到货拒收
        /// 17 委托加工到货拒收
        /// </summary>

        public int BillType { get; set; }

        /// <summary>
        /// Failed-inspection row ID carried into the generated bill.
        /// </summary>
        public int FailBillID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>

        public string BillDate { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 成本价取价方式
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 价格策略方案
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 价格策略明细行号
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 进价优惠方案行号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 购货单位
        /// </summary>
        public int BID { get; set; }

        public string BFullName { get; set; }

        /// <summary>
        /// Counterparty copied into the bill header's DealBID; it can differ from BID, the buying
        /// unit.
        /// </summary>
        public int DealBID { get; set; }

        public string DealBName { get; set; }

        /// <summary>
        /// 采购员
        /// </summary>
        public int EID { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 采购部门
        /// </summary>
        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 采购询比价方案编号
        /// </summary>
        public long PQSendBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int PQSendBillType { get; set; }

        /// <summary>
        /// Row ID within the source bill given by PQSendBillNumberID and PQSendBillType.
        /// </summary>
        public int PQSendBillID { get; set; }

        /// <summary>
        /// 订单方案编号
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public int OrderBillID { get; set; }

        /// <summary>
        /// 成本币种
        /// </summary>
        public int CID { get; set; }


        /// <summary>
        /// 成本汇率
        /// </summary>
        public decimal CRate { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// Stock location the goods are taken from; it is kept apart from the header warehouse KID
        /// on the request.
        /// </summary>
        public int CargoKID { get; set; }

    }
}
