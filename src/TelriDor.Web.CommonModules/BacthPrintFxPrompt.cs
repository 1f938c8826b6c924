/*
 * Login-required prompt page shown when selected bills have reached their print limit. It picks a
 * message from the page's type parameter and offers an Ajax check of an unlock password against
 * the fullPrintPassword value in sys_userconfig.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CommonModules
{
    [NeedLogin]
    public class BacthPrintFxPrompt : ParamsPagerController<BacthPrintPromptParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["msg"] = "勾选单据中存在单据已打打印次数上限的单据，请输入解锁密码后进行打印！";
            // Any type other than 1, including 0, keeps the default message that some bills are at
            // the limit; type 1 switches to the message that the voucher print count is at its
            // limit.
            if (this.pageParams.type == 1)
            {
                Context["msg"] = "勾选单据凭证打印次数已上限，请输入解锁密码后进行打印！";
            }
        }

        /// <summary>
        /// 密码校验
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        [WebMethod()]
        public bool PwdCheck(string pwd)
        {
            // Opens a new context for each call and disposes it on return; the comparison is
            // ordinal and case-sensitive, so a null pwd gives false.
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
    public class BacthPrintPromptParams : PageBaseParams
    {
        public string error { get; set; }
        /// <summary>
        /// 提示类型
        /// 0-存在打印超过上限提示
        /// 1-打印超限制
        /// </summary>
        public int type { get; set; }
    }


}
