/*
 * Controller for the login page, marked as not needing a prior login. On initialization it loads
 * contact settings from the master database into the client context and computes the logo's layout
 * values. Its web method ifLogin compares the hash of the entered password with the stored admin
 * hash. On success it records the session and clears the cached settings.
 */
using TelriDor.Web.Core.Pages;

using Galbenia.Web.Ajax;
using System;
using TelriDor.Web.OpManage.Login.Dto;
using TelriDor.Web.OpManage.Login.Service;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard.Encrypt.md5;
using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.Login
{
    /// <summary>
    /// 登录控制器
    /// </summary>
    [NoNeedLogin]
    public class Login : ParamsPagerController
    {
        /// <summary>
        /// 服务专家
        /// </summary>
    	protected LoginService service { get; }
        /// <summary>
        /// 使用参数构造控制器
        /// </summary>
        public Login()
        {
            // The service is resolved once per controller instance and used only by ifLogin.
            service = Resolve<LoginService>();
        }
        /// <summary>
        /// 绑定Logo
        /// </summary>
        private void GetLogo()
        {
            IHashObject data = null;
            using (IDbContext _context = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                System.Text.StringBuilder sqlstr = new System.Text.StringBuilder();
                sqlstr.Append("select TOP 1 logo_position,logo_size from ");
                // The master database name is written into the query, so FMD_LogoConfig is read
                // from that database whatever the context's current database is.
                sqlstr.AppendLine(string.Format(" [{0}].dbo.FMD_LogoConfig ", ConnectionUtils.GetFxMasterDBName.ToString()));
                data = _context.SelectFirstRow(sqlstr.ToString());
            }
            // The logo counts as configured only when a row with at least one column comes back.
            var logoVisible = (data != null && data.Count > 0);

            Context["logoVisible"] = logoVisible;
            Context["logoDivCss"] = logoVisible ? "login_left_null" : "login_left login_left_bg";
            // A new GUID in the query string makes every page load request the image afresh
            // instead of reusing a cached copy.
            Context["logoSrc"] = string.Format("~/ImageLoad.gspx?rnd={0}", System.Guid.NewGuid().ToString());
            // These defaults apply when there is no logo row or a stored value is malformed. A
            // stored value is split on its comma: logo_position '30,abc' gives left 30 and top 0,
            // and a size without exactly two parts keeps both 418 and 412.
            int left = 0, top = 0, width = 418, height = 412;
            if (logoVisible)
            {
                string[] position = data.GetValue<string>("logo_position").Split(',');
                if (position.Length == 2)
                {
                    if (!int.TryParse(position[0], out left)) { left = 0; }
                    if (!int.TryParse(position[1], out top)) { top = 0; }
                }
                string[] size = data.GetValue<string>("logo_size").Split(',');
                if (size.Length == 2)
                {
                    if (!int.TryParse(size[0], out width)) { width = 418; }
                    if (!int.TryParse(size[1], out height)) { height = 412; }
                }
            }

            Context["logoStyle"] = string.Format(" position: absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; ",
                left,top,width,height);
           
        }

        /// <summary>
        /// Reads the phone and web address entries of FMD_SysConfig and hands them to the page's
        /// client context as 'fmdsysInfo'.
        /// </summary>
        internal static void BindFMD_SysConfig(Controller page)
        {
            var dic = new HashObject();
            using(IDbContext _context=IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                // A null result from Select is replaced by an empty list, so no rows simply yields
                // an empty dictionary.
                foreach(var row in _context.Select(@"SELECT configkey,configvalue FROM dbo.FMD_SysConfig WHERE ConfigKey IN('Tel1','Tel2','Tel3','WebUrl1','WebUrl2','WebUrl3')")??new HashObjectList())
                {
                    var key= string.Format("{0}",row.GetValue<string>("configkey", ""));
                    var value= row.GetValue<string>("configvalue", "");
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        // Keys are lowercased, so 'Tel1' reaches the client as 'tel1'. Blank keys
                        // are skipped.
                        dic[key.ToLower()] = value;
                    }
                }
            }
            page.AddClientContext("fmdsysInfo",dic);
        }

        /// <summary>
        /// 控制器初始化
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first, then the contact settings and logo values are
            // placed in the context.
            base.Initialize();
            BindFMD_SysConfig(this);
            GetLogo();
        }
        /// <summary>
        /// 是否通过登录验证噢
        /// </summary>
        /// <param name="Pwd">登录密码</param>
        /// <returns></returns>
        [WebMethod]
        public string ifLogin(string Pwd)
        {
            try
            {
                // Only the hash is compared; the stored Pwd is expected to hold a value produced
                // by the same GetCustomMD5.
                string pwdPass = MD5Utils.GetCustomMD5(Pwd);
                LoginDto dto = new LoginDto();
                dto = service.AdminLogin(pwdPass);
                string password = dto.Pwd ?? "";
                // Return codes by branch: '101' for a hash mismatch, '103' when LoginCount is '0',
                // '100' after a successful login, and '102' when any exception is caught.
                if (pwdPass.Trim() != password.Trim())
                {
                    return "101"; ;
                }
                else if (dto.LoginCount == "0")
                {
                    return "103";
                }
                else
                {
                    // The login count is updated only after both checks pass, and before the
                    // session is set.
                    service.UpdateLoginCount();
                    SessionManager.SetOpManageInfo(new LoginUserInfo()
                    {
                        ConnectionString = ConnectionUtils.GetFxMasterDBConnection(),
                        DataBase = ConnectionUtils.GetFxMasterDBName,
                        FullName = dto.UserName,
                        IsLoginOpManage = true
                    });
                    // Cached settings are cleared so that pages after login read them fresh.
                    TelriDor.Web.Config.UserConfigSetting.InvalidateCache();
                    TelriDor.Web.Config.DigitConfigSetting.InvalidateCache();
                    TelriDor.Web.Config.MulStockSetting.InvalidateCache();
                    TelriDor.Web.Config.MasterConfigSettings.InvalidateCache();
                }
                return "100";
            }
            catch (Exception err)
            {
                IocInstance.Log.Error(err);
                return "102";
            }
        }
    }
}
