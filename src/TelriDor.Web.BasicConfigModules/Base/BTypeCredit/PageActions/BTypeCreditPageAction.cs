/*
 * Permission description for the credit page: it declares no limit items and no page owners, and
 * reports that it is neither a menu entry nor shown in the menu.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit.PageActions
{
    public class BTypeCreditPageAction : IPageLimit
    {
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem> { };
        }

        public bool ShowMenu()
        {
            return false;
        }
        public bool IsMenu
        {
            get {return false;} 
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }
    }
}
