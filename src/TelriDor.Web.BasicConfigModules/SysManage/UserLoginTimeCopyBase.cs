/*
 * Copies one user's login-time plan to other users. Initialize reads the source user's eid and
 * name from the page parameters and binds a LoginUserPlanCopyDataProvider for that eid. Save
 * passes the chosen target IDs to LogtinTimeSettingHelper.CopyLoginTime.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using System;
using TelriDor;
using TelriDor.Web;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    public class UserLoginTimeCopyBase : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var id = pageParams["eid"].ToString();
            this.Context["eid"] = id;
            this.Context["pageSize"] = UserInfoSetting.UserDeRowCount;
            this.Context["name"] = pageParams["fullname"];
            var queryParams = new HashObject();
            queryParams["eid"] = pageParams["eid"];
            queryParams["containAdmin"] = false;
            queryParams["containSelf"] = false;
            queryParams["currentUserID"] = (pageParams["eid"]);
            BasicConfigModules.SysManage.UserLimitConfigurations.LoginUserPlanCopyPageParam param = new LoginUserPlanCopyPageParam();
            // Convert.ToInt16 throws if eid is not numeric or falls outside the Int16 range.
            param.EID = Convert.ToInt16(id);
            this.Context["dataSource"] = new LoginUserPlanCopyDataProvider(param);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public void Save(HashObject data)
        {
            // idList is a semicolon-separated string. A missing or non-string value makes the cast
            // null, and Split then throws. Split keeps empty entries, so "3;5;" gives "3", "5" and
            // an empty string.
            var idList = (data["idList"] as string).Split(';');
            LogtinTimeSettingHelper helper = new LogtinTimeSettingHelper();
            helper.CopyLoginTime(data.GetValue<int>("eid"), idList);
        }
    }
}
