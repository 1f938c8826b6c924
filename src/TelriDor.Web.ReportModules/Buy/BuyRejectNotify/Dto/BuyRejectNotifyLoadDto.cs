using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyRejectNotify.Dto
{
    /// <summary>
    /// One inspected line as loaded for a rejection; bill, order and source-bill links are carried
    /// as ids so generated bills can refer back to them.
    /// </summary>
    [Serializable]
    public class BuyRejectNotifyLoadDto : BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 质检不合格单ID
        /// </summary>
        public int FailBillID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 商品进价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 折扣次序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 改价规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 改价单明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 预留字段
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 商品供应商ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 商品供应商名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealFullName { get; set; }

        /// <summary>
        /// 采购人员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 采购人员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 采购部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 采购部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 源单号码ID
        /// </summary>
        public long PQSendBillNumberID { get; set; }

        /// <summary>
        /// 源单单据类型
        /// </summary>
        public int PQSendBillType { get; set; }

        /// <summary>
        /// 源单单据ID
        /// </summary>
        public int PQSendBillID { get; set; }

        /// <summary>
        /// 订单号码ID
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单单据类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 订单单据ID
        /// </summary>
        public int OrderBillID { get; set; }

        /// <summary>
        /// 合作商ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 简要说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 达到日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 单据头达到日期
        /// </summary>
        public string HeaderReachDate { get; set; }

        /// <summary>
        /// 是否是赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 质检类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 合格率
        /// </summary>
        public decimal PQRatio { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoKID { get; set; }
    }
}
