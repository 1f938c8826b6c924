/*
 * Page-limit description for currency management, with no limit items and no menu entry, plus the
 * serializable filter parameters that the currency list uses.
 */
using System;
using System.Collections.Generic;

using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency.Action
{
    public class Ac_CurrencyMannerPageAction : IPageLimit
    {
        #region IPageLimit 成员

        public Type PageActionType
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Declares no limit items and no page owners, and the page never shows as a menu.
        /// </summary>
        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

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
        #endregion
    }

    #region 参数
    /// <summary>
    /// 货币管理
    /// </summary>
    [Serializable]
    public class Ac_CurrencyMannerPageParams : PageBaseParams
    {
        /// <summary>
        /// UserCode and FullName default to empty strings rather than null. SetQueryParams copies
        /// Deleted, but the list query always sends 1 instead.
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        public string FullName { get; set; } = string.Empty;

        public int Deleted { get; set; }
    }
    #endregion
}
