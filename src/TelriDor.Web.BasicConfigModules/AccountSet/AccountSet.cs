/*
 * Serves the account set settings page. Initialize reads the current account's row from the master
 * database's account list, plus a product-classify value from the business database, and places
 * them in the page context. DoSave compares the submitted values with the stored ones and writes
 * only what changed: product type, name and code through a modify service, then the active and
 * display flags, all in one master-database transaction. After commit it invalidates the settings
 * caches and ends the current session, so the user signs in again and sees the new state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

using Galbenia;
using Galbenia.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Service;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.OpManage.Core.LoginCenterApi.Provider;
using TelriDor.Web.OpManage.Core.Dtos;
using TelriDor.Web.OpManage.Core.LoginCenterApi;
using TelriDor.Web.Core.Dogs;

namespace TelriDor.Web.BasicConfigModules.AccountSet
{
    /// <summary>
    /// 账套设置界面 类名封装功能 类中的方法封装功能 类名方法名是按照程序封装的方式组成
    /// </summary>
    [NeedLogin]
    public class AccountSet : PageController<AccountSet_Params>
    {

        /// <summary>
        /// Used only when activating an account, to check that it may be activated.
        /// </summary>
        private readonly IDogsAppService dogService;
        private readonly IOnlineUserManager userManager;
        /// <summary>
        /// In SaaS mode, tells the login center about active and display changes.
        /// </summary>
        private readonly AccountApiProvider apiProvider;

        public AccountSet() {
            this.dogService = IocInstance.Resolve<IDogsAppService>();
            this.userManager = IocInstance.Resolve<IOnlineUserManager>();
            this.apiProvider = new AccountApiProvider();
        }
        /// <summary>
        /// 1.获取当前账套信息 2.将账套信息赋值到context对象中
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var data = GetAccountInfo();
            this.AddClientContext("data", data, true);
            this.Context["businessDBName"] = SessionManager.DataBase;
            this.Context["masterDBName"] = TelriDor.DbConnection.ConnectionUtils.GetFxMasterDBName;
            // string.Format turns a null name or code into an empty string.
            this.Context["accountName"] = string.Format("{0}", data.AName);
            this.Context["accountCode"] = string.Format("{0}", data.Acode);
            // Only the value 1 counts as true; 0 or any other number gives false.
            this.Context["actived"] = data.Actived == 1 ? true : false;
            this.Context["display"] = data.Display == 1 ? true : false;
            this.Context["prodcutClassify"] = data.ProdcutClassify;
            this.Context["IsS3Version"] = VersionInfo.IsS3Version(); 
        }
        /// <summary>
        /// Fills ProdcutClassify from the business database's sys_sysdata entry, overwriting any
        /// value already in the DTO.
        /// </summary>
        private void GetSysData(AccountSetDto re)
        {
            string queSql = @" SELECT subvalue FROM sys_sysdata where subname = 'ProdcutClassify'";
            
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The connection comes from Create, not CreateFxMaster, so this reads the
                // session's business database.
                re.ProdcutClassify = context.ExecuteSingle<int>(0, queSql);
            }
        }
        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <returns></returns>
        private AccountSetDto GetAccountInfo()
        {

            var re = new AccountSetDto();

            var dbName = SessionManager.DataBase;
            // With no database in the session, an empty DTO comes back and GetSysData is skipped,
            // so ProdcutClassify keeps its default.
            if (dbName.IsNullOrWhiteSpace())
            {
                return new AccountSetDto();
            }
            using (var context = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {

                var parms = new SqlDbParameters();
                parms.Add("@dbname", dbName);
                string queSql = @"SELECT  id,dbname,acode,aname,display,actived,isdeleted,used
                                                                    FROM fmd_accountlist  where dbname=@dbname";
                // Filtered by the session's database name through a parameter. If several rows
                // match, the first one wins; if none match, re keeps its empty values but still
                // gets the product type below.
                var query = context.Query<AccountSetDto>(queSql, parms);
                if (query.Count() >= 1)
                {
                    re = query.FirstOrDefault();
                }
            }
            GetSysData(re);
            return re;
        }

        /// <summary>
        /// UI提交的数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public AccountSetResult DoSave(AccountSetSaveDto dto)
        {
            AccountSetResult result = new AccountSetResult();

            if (dto == null)
            {
                result.Code = -1;
                result.Message = "传入数据不能为空！";
                return result;
            }

            // Name and code are the only required fields; the flags and product type are compared
            // as sent.
            if (string.IsNullOrEmpty(dto.AccountName) || string.IsNullOrEmpty(dto.AccountCode))
            {
                result.Code = -1;
                result.Message = "账套名称或账套编号不能为空！";
                return result;
            }

            // Stored values are read before the transaction. Each block below compares against
            // them, so an unchanged field causes no write and no remote call.
            var accountSetDto = GetAccountInfo();
            // These IDs are used after commit to invalidate the per-account settings caches.
            int eId = SessionManager.AccountId();
            long eCmId = SessionManager.CompanyID;
            using (var masterContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                try
                {
                    masterContext.BeginTransaction();
                    // A change in any one of product type, name or code triggers a single combined
                    // modify call, which gets both the old and the new product type.
                    if (dto.ProdcutClassify != accountSetDto.ProdcutClassify || dto.AccountName != accountSetDto.AName || dto.AccountCode != accountSetDto.Acode)
                    {
                        /*账套产品类型*/
                        var accountSettingService = base.Resolve<ModifyAccountService>();
                        var accountSettingDto = new AccountSettingDto()
                        {
                            ID = accountSetDto.Id,
                            prodcutClassify = dto.ProdcutClassify,
                            oldproductClassify = accountSetDto.ProdcutClassify,
                            AName = dto.AccountName,
                            ACode = dto.AccountCode,
                            DbName = SessionManager.DataBase
                        };
                        // The master context, with its open transaction, is passed into the modify
                        // service.
                        ResultInfo prodcutClassifySaveResult = accountSettingService.DoModifyProdcutClassify(accountSettingDto, TelriDor.DbConnection.ConnectionUtils.GetFxMasterDBName, masterContext);
                        if (!prodcutClassifySaveResult.IsSuccess())
                        {
                            result.Code = -1;
                            result.Message = prodcutClassifySaveResult.Msg;
                            return result;
                        }
                    }

                    // The account-list updates below use unqualified table names, so the context
                    // is pointed at the master database first.
                    masterContext.ChangeDatabase(TelriDor.DbConnection.ConnectionUtils.GetFxMasterDBName);
                    if (dto.AccountActive != accountSetDto.Actived)
                    {
                        string dbName = SessionManager.DataBase;
                        // Only activation (value 1) is validated; deactivation goes straight to
                        // the updates.
                        if (dto.AccountActive == 1)
                        {
                            var accountId = SessionManager.AccountId();
                            var resultInfo = dogService.ValidateActiveAccount(masterContext, accountId);
                            if (!resultInfo.IsSuccess())
                            {
                                result.Code = -1;
                                result.Message = resultInfo.Msg;
                                return result;
                            }
                        }

                        /*Sys_SysData表中账套的启用状态*/
                        var accountActivedParams = new SqlDbParameters();
                        accountActivedParams.Add("@actived", dto.AccountActive);
                        // The business database name is placed into the SQL as a bracketed name,
                        // while the flag goes as a parameter. From the master connection, this
                        // updates that database's ifValidateAccount entry.
                        masterContext.Execute(string.Format(@" UPDATE  [{0}].dbo.Sys_SysData SET SubValue=@actived WHERE SubName='ifValidateAccount'", dbName), accountActivedParams, masterContext.Transaction);
                       
                        /*FMD_AccountList表中账套的启用状态*/
                        var updateParams = new SqlDbParameters();
                        updateParams.Add("@dbname", dbName);
                        updateParams.Add("@actived", dto.AccountActive);
                        // Keeps the master account list's actived column equal to the same value.
                        masterContext.Execute("Update  fmd_accountlist SET actived=@actived WHERE dbname=@dbname", updateParams, masterContext.Transaction);

                        if (MasterConfigSettings.IsSaas)
                        {
                            // This remote call is not part of the database transaction.
                            apiProvider.Active(new AccountDto { YunCID = SessionManager.GetLoginUserInfo().YunCID, AGuid = SessionManager.GetLoginUserInfo().AGuid, Actived = dto.AccountActive });
                        }
                    }

                    /*账套的是否可见属性操作*/
                    if (dto.AccountDisplay != accountSetDto.Display)
                    {
                        var updateParams = new SqlDbParameters();
                        updateParams.Add("@dbname", SessionManager.DataBase);
                        updateParams.Add("@display", dto.AccountDisplay);
                        masterContext.Execute("Update  fmd_accountlist SET display=@display WHERE dbname=@dbname", updateParams, masterContext.Transaction);
                        if (MasterConfigSettings.IsSaas)
                        {
                            apiProvider.Display(new AccountDto { YunCID = SessionManager.GetLoginUserInfo().YunCID, AGuid = SessionManager.GetLoginUserInfo().AGuid, Display = dto.AccountDisplay });
                        }
                    }

                    // Commit runs before the caches are cleared, so settings reloaded afterwards
                    // see the saved values.
                    masterContext.Commit();
                    MasterConfigSettings.InvalidateCache();
                    SysDataSetting.InvalidateCache(eId,eCmId);
                    UserConfigSetting.InvalidateCache(eId,eCmId);
                    // Ends the session, so the next request needs a new sign-in.
                    this.ClearUser(this.HttpContext);
                    // Code 1 means success and -1 means failure, throughout this method.
                    result.Code = 1;

                }
                catch (Exception x)
                {
                    // An exception in any step above rolls back all database writes, and the
                    // message is returned with a prefix.
                    masterContext.Rollback();
                    result.Code = -1;
                    result.Message = "保存账套信息错误！" + x.Message;
                    return result;
                }
            }
            return result;
        }



        /// <summary>
        /// Does nothing without an HTTP context or a session. Otherwise it removes the online-user
        /// entry, but only when that entry belongs to this same session, so a newer login by the
        /// same user elsewhere stays. It then abandons and clears the session.
        /// </summary>
        private void ClearUser(System.Web.HttpContext context)
        {
            if (context == null)
            {
                return;
            }
            if (context.Session == null)
            {
                return;
            }
            var companyID = SessionManager.CompanyID;
            var accountId = SessionManager.AccountId();
            var userID = SessionManager.EID;
            IOnlineUserManager userManager = IocInstance.Resolve<IOnlineUserManager>();
            var user = userManager.GetUser(companyID, accountId, userID);
            if (user != null && user.SessionID == context.Session.SessionID)
            {
                userManager.Remove(companyID, accountId, userID);
            }

            context.Session.Abandon();
            context.Session.Clear();
        }

    }
}
