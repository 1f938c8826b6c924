/*
 * Builds the series security configuration for a company account database and user. The base class
 * gets the master database connection, the product tag, version and release time, the SaaS type,
 * and the company, user and system flags given here. The subclass only fixes these arguments and
 * adds no logic.
 */
using System.Web;
using TelriDor.Versions;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using GartaDor.SDK.NetFrameWork.Configurations;

namespace TelriDor.Web.Logins
{
    public class SeriesSecurityConfiguation : DefaultSeriesSecurityConfiguation
    {
        public SeriesSecurityConfiguation(string accountConnectionString, long companyID, int userID, bool isSys) : base(DbConnection.ConnectionUtils.GetFxMasterDBConnection(), accountConnectionString, Core.VersionInfo.ProductTag.ToString(), Core.VersionInfo.GetVersion, Core.VersionInfo.GetReleaseTime, "4.0", companyID, false, Config.MasterConfigSettings.SaasType, userID, isSys)
        {
        }
    }
}
