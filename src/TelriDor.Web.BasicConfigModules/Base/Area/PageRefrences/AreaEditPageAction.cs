/*
 * Page limit description for the area edit page: it declares no limit items and no page owners,
 * and always reports itself as a menu entry that is shown.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences
{
    public class AreaEditPageAction : IPageLimit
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
