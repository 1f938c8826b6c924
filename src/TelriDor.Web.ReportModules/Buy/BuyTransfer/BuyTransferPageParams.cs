using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.BuyTransfer
{
    [System.Serializable]
    public class BuyTransferPageParams : PageBaseParams
    {
        /// <summary>
        /// 单据起始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 采购部门
        /// </summary>
        public string EID {get;set;}
        /// <summary>
        /// 联营点
        /// </summary>
        public string DID { get; set; }

        //品名种类规格
        /// <summary>
        /// 品名
        /// </summary>
        public string PID { get; set;}
        public string PCID { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 库存类型ID
        /// </summary>
        public string StockTypeID { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BuyQCBillCode { get; set; }
        /// <summary>
        /// Purchase order and purchase-send bill numbers are further text filters; null becomes
        /// empty.
        /// </summary>
        public string BuyOrderBillCode { get; set ;}
        public string BuyPQSendBillCode { get; set; }

        /// <summary>
        /// 订单要求
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 查询评语
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 转单类型
        /// </summary>
        public int TransferType { get; set; }
        /// <summary>
        /// 转单操作
        /// </summary>
        public int TransferOp { get; set; }

        /// <summary>
        /// 过滤条件
        /// </summary>
        public string DiyConditon { get; set; }

    }
}
