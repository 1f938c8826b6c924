/*
 * Permission settings for the operator bill control rights page. It is not a menu page and never
 * appears in the menu, and it declares no limit items and no owning pages.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class OperatorBillControlRightPageAction : IPageLimit
    {
        public List<LimitItem> GetLimitItem()
        {
            var list = new List<LimitItem>();

            return list;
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
            var list = new List<Enum>();

            return list;
        }
    }
}
