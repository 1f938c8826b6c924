/*
 * Holds the serializable filters for the stock line search, with a page action that reports a menu
 * page with no limit items and no page owners.
 */
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences
{
    [Serializable]
    public class StockLinePageParams : PageBaseParams
    {
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// "00000" is the default parent id, matching the fallback StockListPagerDataSource uses
        /// for a null ParID.
        /// </summary>
        public string ParId { get; set; } = "00000";
        public string ParentName { get; set; }
        public bool ShowPath { get; set; }
        public string PyCode { get; set; }
        public int IsDeleted { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }

    public class StockLinePageAction : IPageLimit
    {
        public bool IsMenu => true;
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
