/*
 * Holds the filter values for the other-in-stock bill report. OtherInBillTreeDataProvider reads
 * them in Query and maps them onto the parameters of a single stored procedure call. The class is
 * serializable, so an instance can be stored along with the provider that holds it.
 */
using System;
using JalviTec.ORM;
using JalviTec;
using Galbenia.Web.Script;
using Galbenia.Web;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.OtherInOut.OtherInStock.OtherInStockTree
{
    [Serializable]
    public class OtherInBillPageParam : PageBaseParams
    {
        public string UserCode { get; set; }

        public string FullName { get; set; }

        public decimal QTY { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public string BaseName { get; set; }

        /// <summary>
        /// 统计单位
        /// </summary>
        public string UnitConvert { get; set; } = "3";

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        public int OperatorId { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string SId { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBId { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DId { get; set; }

        /// <summary>
        /// 库位ID
        /// </summary>
        public string KId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        public string EId { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string PTypeId { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public string BusinessId { get; set; }

        public string PIDs { get; set; }

        public string PCIDs { get; set; }

        public string BrandIDs { get; set; }
    }
}
