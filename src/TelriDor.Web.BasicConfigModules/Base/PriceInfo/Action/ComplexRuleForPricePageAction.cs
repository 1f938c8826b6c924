/*
 * Gives the complex price rule page a constant IPageLimit answer. It is a menu entry, ShowMenu is
 * always true, and both list methods return fresh empty lists.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Action
{
    public class ComplexRuleForPricePageAction : IPageLimit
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
        /// penum is never read, so the result is the same empty list for any enum value.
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
