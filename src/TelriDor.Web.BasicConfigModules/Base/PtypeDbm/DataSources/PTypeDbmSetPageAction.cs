/*
 * Page limit that declares nothing: it has no action type and no limit items, it is not a menu,
 * and it has no owners. Each member returns null, false or a fresh empty list.
 */
using TelriDor.Web.Core.Operator.Power;

using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm.DataSources
{
    public class PTypeDbmSetPageAction : IPageLimit
    {
        #region IPageLimit 成员

        public Type PageActionType
        {
            // A null action type means no page action enum is tied to this page.
            get { return null; }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        public bool ShowMenu()
        {
            return false;
        }

        /// <summary>
        /// 支持菜单
        /// </summary>
        public bool IsMenu
        {
            get { return false; }
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        #endregion
    }
}
