using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core.UrlEncrypt
{
    /// <summary>
    /// The address that opens an eco product (Sys_EcoProduct) for the logged-in user: its login
    /// address (or its site when it has none), with the account database, the user code and the
    /// password that Sys_EcoProductEmployee holds for this user, still encrypted with the product's
    /// key (ztkey), which the product is deployed with.
    /// </summary>
    public static class UrlEncryptUtils
    {
        public static string getEcoProduct(string nid)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@nid", nid);
                p.Add("@loginuserid", SessionManager.EID.ToString());
                var row = ctx.SelectFirstRow(@"select p.siteurl,p.loginurl,p.ztdbname,e.usercode,e.userpwd from Sys_EcoProduct p
                    left join Sys_EcoProductEmployee e on e.productnid=p.nid and e.loginuserid=@loginuserid where p.nid=@nid", p);
                if (row == null)
                    return string.Empty;
                string url = row.GetValue<string>("loginurl", "");
                if (string.IsNullOrWhiteSpace(url))
                    return row.GetValue<string>("siteurl", "");
                string userCode = row.GetValue<string>("usercode", "");
                if (string.IsNullOrEmpty(userCode))
                    return url;
                return string.Format("{0}{1}dbname={2}&usercode={3}&pwd={4}", url, url.Contains("?") ? "&" : "?",
                    Uri.EscapeDataString(row.GetValue<string>("ztdbname", "")), Uri.EscapeDataString(userCode),
                    Uri.EscapeDataString(row.GetValue<string>("userpwd", "")));
            }
        }
    }
}
