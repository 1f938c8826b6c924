/*
 * Supplies the product list page's IPageLimit answers, all fixed: the page is a menu entry and is
 * shown, it has no limit items, and any enum passed to GetPageOwner gets an empty list.
 */
using System;
using System.Collections.Generic;

using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    public class PTypeListPageAction : IPageLimit
    {
        public bool IsMenu
        {
            get { return true; }
        }
        public List<LimitItem> GetLimitItem()
        {
            List<LimitItem> limitItems = new List<LimitItem>();
            return limitItems;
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
