using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// Filter parameters for the transfer list. Ids are strings, so empty or null means no filter
    /// on that field; ReceiveStatus 0 returns every status.
    /// </summary>
    [Serializable]
    public class AllotReceivePageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 出库ID
        /// </summary>
        public string KOutID { get; set; }
        /// <summary>
        /// 入库ID
        /// </summary>
        public string KInID { get; set; }
        /// <summary>
        /// 配送主体ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 调拨类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 收货状态：1：未收齐 2：全部收齐 0：查全部
        /// </summary>
        public int ReceiveStatus { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string SID { get; set; }
    }
}
