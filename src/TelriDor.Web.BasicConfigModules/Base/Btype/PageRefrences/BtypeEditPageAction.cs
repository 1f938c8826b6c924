/*
 * Gives the trading-unit edit page a page-limit description that imposes nothing: no limit items,
 * no owner enums, and it never appears as a menu.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences
{
    /// <summary>
    /// 往来单位编辑页面过程调用约束
    /// </summary>
    public class BtypeEditPageAction : IPageLimit
    {
        /// <summary>
        /// ShowMenu returns this value, so both stay false together.
        /// </summary>
        public bool IsMenu => false;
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
            return IsMenu;
        }
    }
}
