/*
 * Plain data holder for a user code, timestamp, token, redirect target, user name, database name
 * and company name; it has no behaviour, so TimeStamp defaults to zero and every string to null
 * until a caller or binder assigns them.
 */
using TelriDor.Web;
using System.Web;
using Galbenia.Web.Script;
using System.Net.Http;
using TelriDor.Web.Core.Config;
using Galbenia.Web;
using TelriDor.Web.Logger;
using Galbenia.Web.Common;
using TelriDor.Web.Api;
using TelriDor.Web.CommonModules;
using TelriDor.DbConnection;

namespace TelriDor.Web.Logins
{
    public class ExtUserInput {
        /// <summary>
        /// 用户代号，订奇扩展模式时dbname 为企业的代码，企业登录后的人员可以根据这个代码来跳转订奇。
        /// </summary>
        public string UserCode { get; set; }
        public long TimeStamp { get; set; }
        public string UserToken { get; set; }
        public string Redirect { get; set; }
        public string UserName { get; set; }
        public string DBName { get; set; }
        public string CompanyName { get; set; }
    }
}
