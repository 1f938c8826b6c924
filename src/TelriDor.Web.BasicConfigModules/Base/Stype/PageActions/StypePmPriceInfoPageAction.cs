/*
 * Declares the branch price-info page as a permission that is not a menu entry. IsMenu and
 * ShowMenu both return false, and GetLimitItem and GetPageOwner return new empty lists, so no
 * sub-limits or owning pages are declared.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.PageActions
{
    /// <summary>
    /// 物价修改
    /// </summary>
    [Power("分支机构物价信息", false)]
    public class StypePmPriceInfoPageAction : IPageLimit
    {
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
            get
            {
                return false;
            }
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }
    }
}
