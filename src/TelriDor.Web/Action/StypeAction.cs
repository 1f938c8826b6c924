/*
 * Registers an entry through PowerAttribute and implements IPageLimit with fixed answers: no page
 * action type, no limit items, no page owners, and false for both menu checks.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Actions
{
    /// <summary>
    /// Stype管理
    /// </summary>
    [PowerAttribute("Stype管理", false)]
    public class StypeAction : IPageLimit
    {
        /// <summary>
        /// Null here means no page action type is attached to this entry.
        /// </summary>
        public Type PageActionType
        {
            get { return null; }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        /// <summary>
        /// 是否显示在菜单上
        /// </summary>
        /// <returns></returns>
        public bool ShowMenu()
        {
            return false;
        }

        public bool IsMenu
        {
            get { return false; }
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }
    }
}
