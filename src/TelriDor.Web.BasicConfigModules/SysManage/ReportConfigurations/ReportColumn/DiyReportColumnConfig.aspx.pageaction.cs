/*
 * Permission settings for the report content configuration page. It counts as a menu page and is
 * shown in the menu, declares no limit items, and returns no owning pages for any enum passed in.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.ReportColumn
{
    public class DiyReportColumnConfigPageAction : IPageLimit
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
            var list = new List<LimitItem>();

            return list;
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            var list = new List<Enum>();

            return list;
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
