/*
 * Implements IPageLimit for the advanced price setting page with fixed answers. The page counts as
 * a menu entry, is always shown, and declares no limit items and no page owners.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Action
{
    public class AdvancedPriceSetPageAction : IPageLimit
    {
        #region IPageLimit 成员

        public bool IsMenu
        {
            get { return true; }
        }

        public List<LimitItem> GetLimitItem()
        {
            var lists = new List<LimitItem>();

            return lists;
        }

        /// <summary>
        /// Ignores penum and builds a new empty list on every call, so no enum passed in ever
        /// yields an owner.
        /// </summary>
        public List<Enum> GetPageOwner(Enum penum)
        {
            var lists = new List<Enum>();

            return lists;
        }

        public bool ShowMenu()
        {
            return true;
        }

        #endregion
    }


   
}
