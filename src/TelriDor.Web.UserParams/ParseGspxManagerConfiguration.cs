/*
 * Holds the on/off switch and page data for the user parameter feature. IsOn is recomputed on each
 * read from the session and configuration, while PageConfigID and RootDoc are plain settable
 * values.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.UserParam;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.UserParams
{
    /// <summary>
    /// 解析Gspx配置点配置.
    /// </summary>
    public class ParseGspxManagerConfiguration : IParseGspxManagerConfiguration,ISingletonDependency
    {
        #region Need read from web.config

        /// <summary>
        /// 是否开启，总开关(配置文件切换).
        /// </summary>
        public bool IsOn
        {
            get
            {

                // Off for operator logins, for sessions without a positive EID, and when the
                // configuration switch is off.
                if (SessionManager.IsLoginOp) return false;
                if (SessionManager.EID <= 0) return false;
                if (Config.UserConfigSetting.IfUserParamSetting == false) return false;
                return true;
            }
        }

        #endregion
        
        public IDictionary<string, string> PageConfigID { get; set; }

        public XDocument RootDoc { get; set; }
    }
}
