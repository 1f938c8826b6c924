/*
 * Holds settings as plain properties with defaults: empty database name, connection string and
 * prefix, tenant id "0" and root URL "/".
 */
using System.Collections.Concurrent;
using System.Security.Principal;
using Galbenia.Web;
using Dynamic = System.Dynamic;

namespace TelriDor.Web.Models.BaseInfoCache
{
    public class BaseInfoCacheConfiguration
    {
        public string MasterDBName { get; set; } = string.Empty;
        public string AccountConnectionString { get; set; } = "";

        public string TenantId { get; set; } = "0";

        public string AppRootUrl { get; set; } = "/";

        public string Prefix { get; set; } = string.Empty;
    }
}
