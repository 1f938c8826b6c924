/*
 * Checks the number of logged-in ERP users against the count licensed for the session's company.
 * License type 1 passes at once; otherwise the online count from the user manager must not exceed
 * the licensed count.
 */
using CSRedis;
using GartaDor.SDK;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;
using Galbenia.Dependency;
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.Dogs
{
    public class LicenseProvider : ILicenseProvider, ITransientDependency
    {
        public IOnlineUserManager onlineUserMgr;
        IDbContextFactory factory;
        ILogger logger;
        ITelriDorSession session;
        public LicenseProvider(IOnlineUserManager onlineUserMgr, IDbContextFactory factory, ILogger log, ITelriDorSession session)
        {
            this.logger = log;
            this.onlineUserMgr = onlineUserMgr;
            this.factory = factory;
            this.session = session;
        }

        /// <summary>
        /// 获取公司ID
        /// </summary>
        /// <returns></returns>
        long getCompanyID()
        {

            // Returns 0 when there is no session.
            if (session == null) return 0;
            return session.CompanyID;
        }

        /// <summary>
        /// With 10 licensed users, 11 online gives the ERROR result while exactly 10 still
        /// succeeds, since only a strictly larger count fails.
        /// </summary>
        public ResultInfo Validate()
        {
            var info = DogSecuritySettings.DogInfoCache(session.CompanyID);
            if (info.LicenseType == 1)
            {
                return new ResultInfo().ToSuccess();
            }
            int userCount = info.UserCount;
            int count = onlineUserMgr.GetERPUserCount();
            if (count > userCount)
            {
                return new ResultInfo
                {
                    Code = "ERROR",
                    Msg = $"软件中登录的【ERP用户数】已超过授权的{userCount}个用户，请退出部分用户再试"
                };


            }
            return new ResultInfo
            {
                Code = "SUCCESS",
                Msg = ""
            };

        }
    }
}
