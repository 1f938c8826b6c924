/*
 * Registers the branch list page as a menu permission. IsMenu and ShowMenu return true, while
 * GetLimitItem and GetPageOwner return new empty lists, leaving no nested limits or owning pages.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences
{


    /// <summary>
    /// 分支机构列表权限
    /// </summary>
    public class StypeListPageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }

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
            return true;
        }
    }
}
