/*
 * Answers IPageLimit for the price base data page with constants. It reports a menu entry that is
 * always shown, with no limit items and no owners.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Action
{
    public class PriceBaseDataPageAction : IPageLimit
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
        /// Returns a new empty list regardless of penum, so callers may add to it without affecting
        /// later calls.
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
