/*
 * Registers a product unit permission entry that supplies no limit items, no page owners and no
 * menu, since both ShowMenu and IsMenu return false.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageAction
{
    [PowerAttribute("商品计量单位", false)]
    public class PtypeUnitPageAction : IPageLimit
    {
        /// <summary>
        /// Reading this property always throws NotSupportedException.
        /// </summary>
        public Type PageActionType { get { throw new NotSupportedException(); } }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }
        public bool ShowMenu()
        {
            return false;
        }

        public bool IsMenu { get { return false; } }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }
    }
}
