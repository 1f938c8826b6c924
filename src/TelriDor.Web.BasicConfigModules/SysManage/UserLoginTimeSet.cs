/*
 * Edits a user's login-time settings: Initialize passes the page parameters straight to the view,
 * and Save hands the posted data to LogtinTimeSettingHelper.SaveSettings.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor;
using TelriDor.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    public class UserLoginTimeSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["data"] = this.pageParams;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public void Save(HashObject data)
        {
            // Concatenating with an empty string turns etypeid into its string form, and a null
            // etypeid becomes an empty string.
            data["etype"] = data["etypeid"] + string.Empty;
            LogtinTimeSettingHelper helper = new LogtinTimeSettingHelper();
            helper.SaveSettings(data);
        }
    }
}
