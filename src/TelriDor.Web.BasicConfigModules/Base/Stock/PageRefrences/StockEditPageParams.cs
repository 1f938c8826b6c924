/*
 * StockEditPageAction answers the IPageLimit queries for the stock edit page with fixed values: it
 * is a menu, it shows the menu, and it lists no limit items and no page owners.
 * StockEditPageParams is the serializable parameter set for that page, holding the record and
 * parent ids, copy settings, and paging and sort state.
 */
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences
{
    public class StockEditPageAction : IPageLimit
    {
        public bool IsMenu => true;

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="penum"></param>
        /// <returns></returns>
        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }

    [Serializable]
    public class StockEditPageParams : PageBaseParams
    {
        public int Type { get; set; }
        public int CopyType { get; set; }
        public int Id { get; set; }
        public int kid { get; set; }
        public string ParentTypeId { get; set; }
        public string UserCode { get; set; }
        public int CopyEid { get; set; }
        public string typeid { get; set; }
        public string comment { get; set; }
        public int Ifdelete { get; set; }
        public string PageId { get; set; }
        public string Sort { get; set; }
        public string Order { get; set; }
        /// <summary>
        /// FromPage starts as an empty string rather than null.
        /// </summary>
        public string FromPage { get; set; } = "";
    }
}
