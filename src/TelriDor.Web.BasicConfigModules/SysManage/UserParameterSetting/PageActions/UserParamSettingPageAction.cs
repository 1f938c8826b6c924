/*
 * Declares a permission entry for the user parameter page as an IPageLimit that grants nothing:
 * each list method returns a new empty list, both menu checks report false, and reading
 * PageActionType throws NotSupportedException.
 */
using System;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.PageActions
{
    [Power("用户参数设置", false)]
    public class UserParamSettingPageAction : IPageLimit
    {

        #region IPageLimit Members

        public Type PageActionType
        {
            get { throw new NotSupportedException(); }
        }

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
}
