/*
 * Carries the request settings for the goods-distribution line report; the line provider reads the
 * filters, paging, sort and show flags from it.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.GoodsAllocate
{
    /// <summary>
    ///  Values passed to the page.
    /// </summary>
    [Serializable]
    public class GoodsAllocateLinePageParam : PageBaseParams
    {
        /// <summary>
        /// Honoured only while the provider is reporting; all rows and all columns are then fetched
        /// as a single page.
        /// </summary>
        public bool FullDataMode
        {
            get;
            set;
        }

        public int operatorid { get; set; }

        /// <summary>
        /// Applied to the provider only when positive; the default of 5 equals the provider's
        /// CustomerCount.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

        public int ColumnPageIndex { get; set; }

        public string KID { get; set; }

        public string CargoID { get; set; }

        public string PID { get; set; }
        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string StockTypeID { get; set; }

        public int SID { get; set; }
        public int PageRows { get; set; } = 9999999;

        public string ParId { get; set; } = "1";

        public string Sort { get; set; }

        public string UnitConvert { get; set; }

        public int colCount { get; set; }

        public int StockPageRows { get; set; } = 5;

        public int GoPageNo { get; set; } = 1;

        public string EntryCode { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// The three show flags default to 1 here and reach the procedure as integers.
        /// </summary>
        public int ShowZeroGoods { get; set; } = 1;

        public int ShowStopGoods { get; set; } = 1;

        public int ShowZeroStock { get; set; } = 1;

        public string Standard { get; set; }

        public string Type { get; set; }

        public string ProducingArea { get; set; }
        public string OrderField { get; set; }
        public string OrderType { get; set; }

    }
}
