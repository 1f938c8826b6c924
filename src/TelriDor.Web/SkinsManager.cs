/*
 * GetLoginUrl gives a fixed relative login page path, and each LoadSkin call installs a new
 * SkinHostProvider, replacing whatever ThemeManager held.
 */
using Galbenia.Web.Themes;
using TelriDor.Web.Themes;

namespace TelriDor.Web
{
    /// <summary>
    /// 皮肤: 登录页地址与皮肤站点(SkinHostProvider)的登记
    /// </summary>
    public static class SkinsManager
    {
        public static string GetLoginUrl()
        {
            return "Logins/Login.gspx";
        }

        public static void LoadSkin()
        {
            ThemeManager.ISkinProvider = new SkinHostProvider();
        }
    }
}
