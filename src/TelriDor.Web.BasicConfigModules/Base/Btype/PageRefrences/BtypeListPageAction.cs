/*
 * Gives the partner list page a menu entry with no permission checks. IsMenu and ShowMenu both
 * return true, and the limit-item and owner lists are always empty.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences
{
    public class BtypeListPageAction : IPageLimit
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
