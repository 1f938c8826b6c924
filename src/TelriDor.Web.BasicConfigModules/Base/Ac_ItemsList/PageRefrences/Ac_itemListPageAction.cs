/*
 * Describes this page for the permission framework: it always counts as a menu entry and is shown,
 * and it declares no limit items or owner pages.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;
using JalviTec.Standard;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences
{
    /// <summary>科汁类别页</summary>
    public class Ac_itemListPageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns a new empty list each call.
        /// </summary>
        public List<LimitItem> GetLimitItem()
        {
            List<LimitItem> items = new List<LimitItem>();
           
            return items;
        }

        /// <summary>
        /// Returns an empty list whatever penum is.
        /// </summary>
        public List<Enum> GetPageOwner(Enum penum)
        {
            List<Enum> pages = new List<Enum>();
           
            return pages;
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
