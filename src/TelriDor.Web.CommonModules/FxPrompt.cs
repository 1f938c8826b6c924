/*
 * Login-required prompt page whose only action is an Ajax web method that compares a typed
 * password with the fullPrintPassword value stored in sys_userconfig. PromptParams adds a Title to
 * the base page parameters.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules
{
    [NeedLogin()]
    public class FxPrompt : ParamsPagerController<PromptParams>
    {
        public override void Initialize()
        {
            base.Initialize();
        }



        /// <summary>
        /// 密码校验
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        [WebMethod()]
        public bool PwdCheck(string pwd)
        {
            // Each call opens its own context and disposes it afterwards; Equals is ordinal and
            // case-sensitive, so a null pwd returns false.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var fullPwd = db.ExecuteScalar<string>("select [value] from sys_userconfig where configname ='fullPrintPassword'");
                return fullPwd.Equals(pwd);
            }

        }
    }

    /// <summary>
    /// 参数信息
    /// </summary>
    [Serializable()]
    public class PromptParams : PageBaseParams
    {
        public string Title { get; set; }
    }
}
