using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Common.StatisticsInvoice
{
    /// <summary>
    /// Filter parameters for the invoice statistics detail page. The fields match
    /// StatisticsInvoicePageParam, so a field added to one usually belongs in the other too. Dates
    /// and id sets are kept as strings, so nothing here parses or checks them. Cid is an int and
    /// reads 0 when it is not set.
    /// </summary>
    [Serializable]
    public class StatisticsInvoiceDetailPageParam : PageBaseParams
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
        /// 商品类别
        /// </summary>
        public string PIds { get; set; }
        /// <summary>
        /// 单据类别
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// 往来类别
        /// </summary>
        public string BIds { get; set; }
        /// <summary>
        /// 客户id
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 部门类型集
        /// </summary>
        public string KIds { get; set; }
        /// <summary>
        /// 员工类别
        /// </summary>
        public string EIds { get; set; }
        /// <summary>
        /// 往来区域
        /// </summary>
        public string DIds { get; set; }
        /// <summary>
        /// 商品Sql
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 用户备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 品牌ids
        /// </summary>
        public string brandIds { get; set; }
        /// <summary>
        /// 往来分类
        /// </summary>
        public string PCIds { get; set; }
        /// <summary>
        /// 报表类型：min、max、avg
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 仓库类型
        /// </summary>
        public string StockTypeID { get; set; }
    }
}
