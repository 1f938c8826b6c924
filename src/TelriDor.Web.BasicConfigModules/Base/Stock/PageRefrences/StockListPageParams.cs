/*
 * Holds the serializable filter for the stock list, a deleted flag and a parent id, with a page
 * action that reports a menu page with no limit items and no owners.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences
{
    [Serializable]
    public class StockListPageParams : PageBaseParams
    {
        public int Deleted { get; set; }
        /// <summary>
        /// When this is null, StockListPagerDataSource sends "00000" instead.
        /// </summary>
        public string ParID { get; set; }
    }

    public class StockListPageAction : IPageLimit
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
