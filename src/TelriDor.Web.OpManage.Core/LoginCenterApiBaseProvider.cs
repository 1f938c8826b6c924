using TelriDor.Web.Config;
using TelriDor.Web.OpManage.Core.YunZTCenterApi.Provider;

namespace TelriDor.Web.OpManage.Core
{
    /// <summary>
    /// Client base of the login centre's API (the SaaS login service): the same signed requests
    /// and answers as the cloud platform's, sent to the SaaS login API address.
    /// </summary>
    public class LoginCenterApiBaseProvider : YunZTApiBaseProvider
    {
        public override string Url(string test_Url = "")
        {
            if (!string.IsNullOrEmpty(test_Url))
                return test_Url;
            return MasterConfigSettings.SaasLoginApi;
        }
    }
}
