/*
 * Carries the filters for the stock check bill report from the page to SubStockCheckDataProvider,
 * which reads them in Query.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    #region 仓库盘点单交易历史查询
    [System.Serializable]    
    public class SubStockCheckParam :
        PageBaseParams
    {
        /// <summary>
        /// Comma-separated partner ids; each one also takes in its child partners by typeid prefix.
        /// </summary>
        public string bids { get; set; }
        //开始日期
        public string startdate { get; set; }
        public string enddate { get; set; }

        /// <summary>
        /// Comma-separated product ids; the provider keeps products above or below each one in the
        /// type tree.
        /// </summary>
        public string PID { get; set; } //商品编号

        public string PCID { get; set; } //品类ID
        public string BrandID { get; set; }//品牌ID
        public string StockTypeID { get; set; }//商品属性ID
        
        public string usercode { get; set; }// 物料编码
        public string fullname { get; set; }// 物料名称

        public string Pid { get; set; }

        /// <summary>
        /// 管理类型
        /// </summary>
        public int GoodsType { get; set; } = -1;
    }
    #endregion
}
