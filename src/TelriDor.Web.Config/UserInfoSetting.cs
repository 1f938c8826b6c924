using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using TelriDor.Web.Caches;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// The signed-in user's own row (Gp_GetAUserLim, cached per user under ClientCacheKeyItems.UserInfo):
    /// the user's branch, department, rights and list size, each read under its lower-cased name.
    /// A user with no row reads as no branch, no rights and defaults.
    /// </summary>
    public static class UserInfoSetting
    {
        public static string Key => ClientCacheKeyItems.UserInfo.ToString();

        public static IHashObject Setting
        {
            get
            {
                var result = AppCache.Get(Key, new UserContext().ToSessionUser());
                return result?.Data as IHashObject ?? new HashObject();
            }
        }

        /// <summary>分支机构ID</summary>
        public static int SID => Setting.GetValue("sid", 0);

        /// <summary>分支机构编号</summary>
        public static string StypeID => Setting.GetValue("stypeid", string.Empty);

        /// <summary>分支机构名称</summary>
        public static string SFullName => Setting.GetValue("sfullname", string.Empty);

        /// <summary>经销商ID</summary>
        public static int DID => Setting.GetValue("did", 0);

        /// <summary>职员编号</summary>
        public static string UserTypeID => Setting.GetValue("usertypeid", string.Empty);

        public static string UserName => Setting.GetValue("username", string.Empty);

        public static string DepartmentName => Setting.GetValue("departmentname", string.Empty);

        public static bool IsAdmin => Setting.GetValue("isadmin", false);

        /// <summary>每页显示行数</summary>
        public static int UserDeRowCount => Setting.GetValue("userderowcount", 0);

        // The archives (goods, units, staff, branches) the user manages; "-99999" in the M forms
        // marks rights set per archive.
        public static string PublicManPty => Setting.GetValue("publicmanpty", string.Empty);
        public static string PublicManPtyM => Setting.GetValue("publicmanptym", string.Empty);
        public static string PublicManBty => Setting.GetValue("publicmanbty", string.Empty);
        public static string PublicManBtyM => Setting.GetValue("publicmanbtym", string.Empty);
        public static string PublicManBty2 => Setting.GetValue("publicmanbty2", string.Empty);
        public static string PublicManBty2M => Setting.GetValue("publicmanbty2m", string.Empty);
        public static string PublicManSty => Setting.GetValue("publicmansty", string.Empty);
        public static string PublicManStyM => Setting.GetValue("publicmanstym", string.Empty);
        public static string PublicManEtyM => Setting.GetValue("publicmanetym", string.Empty);
        public static string PublicManEty => Setting.GetValue("publicmanety", string.Empty);

        /// <summary>Drops the signed-in user's row, so the next read loads it again.</summary>
        public static void InvalidateCache()
        {
            var user = new UserContext().ToSessionUser();
            InvalidateUserCache(user.UserId, user.TenantId, user.CompanyID);
        }

        /// <summary>Drops one user's row in one account and company.</summary>
        public static void InvalidateUserCache(int userId, int tenantId, long companyId)
        {
            AppCache.CacheMgrs?.Remove(Key, userId, tenantId, companyId);
        }

        /// <summary>The departments the user manages; "00000" is all of them.</summary>
        public static string PublicManDtyM => Setting.GetValue("publicmandtym", string.Empty);

        /// <summary>Whether the user may see every workshop; otherwise only those it manages.</summary>
        public static bool IsWTypeLimitAll => Setting.GetValue("iswtypelimitall", false);
    }
}
