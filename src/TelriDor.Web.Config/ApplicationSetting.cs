/*
 * Serves application settings: hard-coded version lists, a manager flag gated by session state,
 * and a serial-number switch read from UserConfigSetting.
 */
using System;
using System.Web;

namespace TelriDor.Web.Config
{
    public class ApplicationSetting
    {
        /// <summary>
        /// Static, so one value is shared by every request and user in the application domain.
        /// </summary>
        private static bool ismanager = false;

        //是否为F5检验失败
        public static bool IsManager
        {
            get
            {
                // The session is consulted only when the shared flag is set; a missing loginF5mark
                // entry reads as false, and the getter needs a current HTTP context with session
                // state.
                if (ApplicationSetting.ismanager == true)
                    return Convert.ToBoolean(HttpContext.Current.Session["loginF5mark"] ?? false);
                else
                    return false;
            }
            set
            {
                ApplicationSetting.ismanager = value;
            }
        }

        //综合服务器 T9,T6
        public static string VersionList
        {
            get { return "T6,T9,T3"; }
        }

        //T6 版本列表
        public static string T6VersionList
        {
            get { return "T6_Tx,T6_Dn,T6_Jc,T6_Sp,T6_Net"; }
        }

        //T9 版本列表
        public static string T9VersionList
        {
            get { return "T9_Tx,T9_Dn,T9_Jc,T9_Sp,T9_Dc,T9_Sp"; }
        }

        //T3 版本列表
        public static string T3VersionList
        {
            get { return "T3_Tx,T3_Dn,T3_Jc,T3_Sp"; }
        }

        public static string GetEdition()
        {
            return string.Empty;
        }

        public static bool CheckCanSerial()
        {
            return UserConfigSetting.mngSerial;
        }
    }
}
