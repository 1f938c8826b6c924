/*
 * Prepares the context for the S1 login view from master configuration and product settings, after
 * the base Login class has initialized. Account sets, the login type and system config bindings
 * come from base-class helpers, and the view reads the results by key.
 */
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Versions;
using GartaDor.SDK.NetFrameWork.Configurations;
using TelriDor.Web.Models;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using System.Web;
using Galbenia;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using QRCoder;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.Logins
{
    public class S1Login : Login
    {
        /// <summary>
        /// The base constructor receives false.
        /// </summary>
        public S1Login() : base(false)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // issaas is true only when the deployment is SaaS and the login type is 0; any other
            // login type hides SaaS features even on SaaS.
            this.Context["issaas"] = Config.MasterConfigSettings.IsSaas && Core.LoginInfo.LoginType == 0;
            string logintype = GetLoginType();

            AddClientContext("LoginType", logintype, true);

            BindFMD_SysConfig();

            int loginMode = Config.MasterConfigSettings.LoginMode;
            Context["loginmode"] = loginMode;

            // Only a configured value of exactly 1 enables the verification code, and any other
            // number disables it.
            if (Config.MasterConfigSettings.IsVerificationCode == 1)
            {
                Context["isvercode"] = true;
            }
            else
            {
                Context["isvercode"] = false;
            }

            Context["AccountSets"] = BindAccountSet();
            // The background image path is resolved through the skin and session, so it can differ
            // per session.
            Context["logoSrcLogin"] = GetSkinFile("images/background1.png", Session);
            Context["productName"] = Config.SysProductConfig.Current.ProductName;
            Context["companyName"] = Config.SysProductConfig.Current.CompanyName;
            Context["companyTel"] = Config.SysProductConfig.Current.CompanyTel;
            Context["logoSrc"] = TelriDor.Web.Config.SysProductConfig.Current.LoginLogo;
        }
    }
}
