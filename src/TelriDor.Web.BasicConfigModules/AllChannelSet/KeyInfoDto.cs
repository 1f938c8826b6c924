/*
 * Carries one application's credentials as plain properties: an app ID and secret, plus public and
 * private keys for both the client side and the server side.
 */
using Galbenia;
using Galbenia.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using Galbenia.Dependency;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;

using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.OpManage.Core.LoginCenterApi;
using ICSharpCode.SharpZipLib.Zip;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.AllChannelSet
{
    public class KeyInfoDto
    {
        public string AppID
        {
            get; set;
        }
        public string AppSecret
        {
            get; set;
        }
        /// <summary>
        /// Property names use mixed casing, such as clientPublickey and serverprivatekey; anything
        /// that binds by name must use these exact spellings.
        /// </summary>
        public string clientPublickey
        {
            get; set;
        }
        public string clientprivatekey
        {
            get; set;
        }
        public string serverPublickey
        {
            get; set;
        }
        public string serverprivatekey
        {
            get; set;
        }
    }
}
