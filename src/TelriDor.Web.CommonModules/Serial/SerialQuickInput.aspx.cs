/*
 * Login-protected page controller for quick serial entry. It only copies the page arguments into
 * the client context, without SerialMultInput's product lookup or web methods.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using System.Web;
using TelriDor.Web.CommonModules.Serial;
using System.Security.Cryptography;
using TelriDor.Web.CommonModules.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Serial
{
    /// <summary>
    /// 快速序列号录入
    /// </summary>
    [NeedLogin]
    public class SerialQuickInput : TelriDor.Web.Core.Pages.ParamsPagerController<SerialMultInputPageArgument>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IsOut"] = pageParams.IsOut;
            Context["IfSerial"] = pageParams.IfSerial;
            Context["SerialLength"] = pageParams.SerialLength;
            // Requires a length above 0, so 0 hides the length here while SerialMultInput shows
            // it.
            Context["showlength"] = (pageParams.SerialLength > 0 && UserConfigSetting.mngSerial) ? true : false;
        }
    }

}
