/*
 * Operator page with no behaviour of its own; Initialize only calls the base page's
 * initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator;
using JalviTec.ORM;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations
{
    /// <summary>
    /// 操作员
    /// </summary>
    public class OperateUser : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
