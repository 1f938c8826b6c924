/*
 * Page controller bound to LoginUserConfigurationPageParams. Its Initialize only runs the base
 * initialization and then reads ConfigModuleID from pageParams.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Logger;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.OpManage.Core.LoginCenterApi.Provider;
using System.Linq.Expressions;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.LoginUserConfiguration
{
    public class LoginUserConfiguration : ParamsPagerController<LoginUserConfigurationPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            string operatorEid = pageParams.ConfigModuleID;
        }
    }

    public class LoginUserConfigurationPageParams : IPageParams
    {
        /// <summary>
        /// Module identifier carried by the page parameters and read in Initialize after
        /// base.Initialize has run.
        /// </summary>
        public string ConfigModuleID
        {
            get;
            set;
        }
    }
}
