using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// Serializable, so the params can travel with page state and the providers that hold them.
    /// </summary>
    [Serializable]
    public class ImportBillPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypes { get; set; }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int BillCount { get; set; }

        /// <summary>
        /// 客户仓库
        /// </summary>
        public int SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }

        public string DealBName { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 销售类单据
        /// </summary>
        public int IsSale { get; set; }

        /// <summary>
        /// 采购类单据
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        /// 服务类单据
        /// </summary>
        public int IsService { get; set; }
        /// <summary>
        /// Dates are text in the form the page and the stored procedure exchange them.
        /// </summary>
        public string startdate { get; set; }
        public string enddate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string nbillids { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string isdraft { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string billtype { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string billcode { get; set; }
        /// <summary>
        /// When ispack is 1, the page hides the check column.
        /// </summary>
        public int ispack { get; set; }
        /// <summary>
        /// When db is 1, the price-type choice is shown.
        /// </summary>
        public int db { get; set; }


    }

 
}
