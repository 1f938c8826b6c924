/*
 * User search page with no behaviour of its own; Initialize only calls the base page's
 * initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using JalviTec.ORM;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations
{
    /// <summary>
    /// 模糊查询用户
    /// </summary>
    public class SearchUser : Page
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
