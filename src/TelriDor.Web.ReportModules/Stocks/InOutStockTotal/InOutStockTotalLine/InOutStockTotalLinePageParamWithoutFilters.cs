/*
 * Holds the filters of the stock in/out total line report as one serializable object on top of
 * PageBaseParams; the dates stay text and nothing here checks or parses a value.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine
{
    /// <summary>
    /// [Serializable] lets .NET runtime serialization store or copy the object.
    /// </summary>
    [Serializable]
    public class InOutStockTotalLinePageParam : PageBaseParams
    {
        /// <summary>
        /// 多仓库
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 起始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 来往单位
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// A plain int with no range checked here.
        /// </summary>
        public int unittype { get; set; }
        /// <summary>
        /// Kept as text, though PID is an int.
        /// </summary>
        public string Categoryid { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 双击根节点
        /// </summary>
        public string IsDoubleClick { get; set; }
    }
}
