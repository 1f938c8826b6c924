/*
 * Implements IPageLimit for a page that reports itself as a menu item and always shown, while
 * exposing no limit items and no page owners, since both list methods return new empty lists.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.VipModules.Core.VipParameterSetting.Domain;

namespace TelriDor.Web.VipModules.Common.PageAction
{
    public class VipTzPageAction : IPageLimit
    {
        public bool IsMenu => true;

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        /// <summary>
        /// The penum argument is not read; every call gets a fresh empty list.
        /// </summary>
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
