using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.SubcontractItemList
{
    [Serializable]
    public class SubcontractItemListPageParam : PageBaseParams
    {
        public SubcontractItemListPageParam()
        {
            // The operator is taken from the session when the object is built, so a deserialized
            // or mapped copy keeps the value it was created with.
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { set; get; }
        /// <summary>
        /// 店铺ID
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 价格类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 价格套
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// 调拨在途
        /// </summary>
        public int IncludeAllot { get; set; }
        /// <summary>
        /// 库存为0
        /// </summary>
        public int QtyZero { get; set; }

        public int IncludeNoItem { get; set; }
    }
}
