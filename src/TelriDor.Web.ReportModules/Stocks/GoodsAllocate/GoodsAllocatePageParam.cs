/*
 * Carries the same kinds of filter, paging and display settings as GoodsAllocateLinePageParam,
 * with differences to keep in mind when moving values between the two: ParId has no default, the
 * three show flags default to 0 instead of 1, and the name filter is PFullName rather than
 * FullName.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.GoodsAllocate
{
    /// <summary>
    ///  Values passed to the page.
    /// </summary>
    [Serializable]
    public class GoodsAllocatePageParam : PageBaseParams
    {
        public bool FullDataMode
        {
            get;
            set;
        }

        public int operatorid { get; set; }

        /// <summary>
        /// The same default of 5 as the line parameters.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

        public int ColumnPageIndex { get; set; }

        /// <summary>
        /// Has no default, unlike the line parameters, where ParId starts at 1.
        /// </summary>
        public string ParId { get; set; }

        public string KID { get; set; }

        public string CargoID { get; set; }

        public string PID { get; set; }
        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string StockTypeID { get; set; }

        public int SID { get; set; }
        public int PageRows { get; set; } = 9999999;

        public string Sort { get; set; }

        public string UnitConvert { get; set; }

        public int colCount { get; set; }

        public int StockPageRows { get; set; } = 5;

        public int GoPageNo { get; set; } = 1;

        public string EntryCode { get; set; }

        public string UserCode { get; set; }

        public string PFullName { get; set; }

        /// <summary>
        /// These show flags default to 0, whereas the line parameters default them to 1.
        /// </summary>
        public int ShowZeroGoods { get; set; }

        public int ShowStopGoods { get; set; }

        public int ShowZeroStock { get; set; }

        public string Standard { get; set; }

        public string Type { get; set; }

        public string ProducingArea { get; set; }
        public string OrderField { get; set; }
        public string OrderType { get; set; }

    }
}
