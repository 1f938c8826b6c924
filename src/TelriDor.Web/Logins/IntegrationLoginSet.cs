/*
 * Page for viewing and changing the integration login key and the auto-add switch. Initialize
 * copies the logged-in user's database, account and company names, the SaaS flag, and the current
 * key and auto-add setting into Context. GetKey only proposes a new key and stores nothing.
 * SaveKey writes both values to Sys_SysData and then clears the SysDataSetting cache for the
 * current account and company, so later reads see the new values.
 */
using System;
using TelriDor.Web;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Logins
{
    public class IntegrationLoginSet : Page
    {
        private ILogger logger;
        public IntegrationLoginSet() : base()
        {
            logger = this.Resolve<ILogger>();
        }

        public override void Initialize()
        {
            base.Initialize();
            var info = SessionManager.GetLoginUserInfo();

            Context["dbname"] = info.DataBase;
            Context["accountname"] = info.AccountName;
            Context["companyname"] = info.CompanyName;
            Context["issaas"] = MasterConfigSettings.IsSaas;//指前台SaaS的选择，值为0/1
            Context["key"] = SysDataSetting.IntegrationKey;
            Context["isautoadd"] = SysDataSetting.IsAutoAdd;
        }

        [WebMethod("", false)]
        public string GetKey()
        {
            // Each call hashes a fresh GUID, so every call returns a different key; the key is not
            // stored until SaveKey is called with it.
            return MD5Utils.GetCustomMD5(Guid.NewGuid().ToString());
        }

        [WebMethod("", false)]
        public ResultInfo SaveKey(string Key, bool IsAutoAdd) {
            ResultInfo result = new ResultInfo();
            try
            {
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@key", Key);
                    parameters.Add("@isautoadd", IsAutoAdd);
                    // Both updates are sent as one command and change only rows that already exist
                    // with those SubName values; a missing row is not created.
                    context.Execute(@"update Sys_SysData set SubValue = @Key where SubName = 'IntegrationKey';
                                        update Sys_SysData set SubValue = @isautoadd where SubName = 'IsAutoAdd'", parameters);

                    // The cache is cleared only after the updates succeed; if Execute throws, the
                    // cached values are left as they were.
                    SysDataSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
                }
                result.Success("");
                return result;
            }
            catch (Exception e)
            {
                // The caller receives a generic failure message, and the exception text goes only
                // to the log.
                result.Error("保存失败，请稍后重试！");
                logger.Error("保存集成登录Key失败：" + e.Message);
                return result;
            }
        }
    }
}
