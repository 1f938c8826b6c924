/*
 * Page controller that adds operators or changes their user-type flags, such as ERP, POS, app and
 * mini-program, and keeps mini-program users in step with a remote service. Save sends new users
 * to AddUser and existing ones to UpdateOperator. Each opens its own database context and
 * transaction, runs the type change and an optional group update inside it, then commits, or rolls
 * back and returns status -9999. After a successful update, the cached flags of the online user
 * are refreshed. When all-channel mode is on, a change notice is sent for status 0. The
 * mini-program helpers get a token, call MiniProgramService and map its results to status 0 or 56.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.MiniProgram;
using TelriDor.Web.BasicConfigModules.MiniProgram.MiniProgramUser;
using TelriDor.Web.CommonModules.MiniProgram;
using ConnectConfig = TelriDor.Web.CommonModules.MiniProgram.SendMessage;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.DataValidate.SysManage.UserLimitConfigurations;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.ORM;
using JalviTec.Standard.Extensions;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 操作员同步controller
    /// </summary>
    [NeedLogin]
    public class OperatorConfig : ParamsPagerController<OperatorConfigPageParam>
    {
        #region 初始化
        public override void Initialize()
        {
            base.Initialize();
            // An empty TypeId means the page is adding a new operator; otherwise it edits an
            // existing user's attributes.
            Context["title"] = string.IsNullOrEmpty(pageParams.TypeId) == true ? "新增操作员" : "设置用户属性";
            Context["showGroup"] = UserConfigSetting.IfUseUserGroup;

            if (CompanyConfigSettings.UseWLT)
            {
                Context["UseWLT"] = 1;
            }
            else
            {
                Context["UseWLT"] = 0;
            }
            Context["UseApp"] = UserConfigSetting.IsUseApp ? 1 : 0;
            // The admin flag is also sent to the client script, not just the server-side template
            // context.
            AddClientContext("isadmin", SessionManager.IsAdmin);
        }
        #endregion

        #region 操作员保存编辑
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        [WebMethod]
        public ConnectConfig.Response Save(LoginUserEntity info, int type, string groupid, bool isadd, bool isErp, bool isMiniProgram, bool isApp = false,bool isRetry=false)
        {
            // The SaaS type is read once here and passed down as isSaas to both the add and update
            // paths.
            int saastype = MasterConfigSettings.SaasType;
            ConnectConfig.Response ret = new ConnectConfig.Response();

            if (isadd)
            {
                // The type argument is passed through as isPos on both paths.
                ret = AddUser(info, type, groupid, isErp, isApp,  isMiniProgram, saastype,isRetry);
            }
            else
            {
                ret = UpdateOperator(info, type, groupid, isErp, isApp,  isMiniProgram, saastype,isRetry);
            }
            // The notice goes out only after the add or update has committed and returned status
            // 0. A -9999 failure never sends it.
            if (UserConfigSetting.isallchannel == true && ret.Status == 0)
            {
                var ireq = new SendPostMessage();
                ireq.QQDSendMessage(info.EId, "user", isadd ? "add" : "update", 0, 0, 0);
            }
            return ret;
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private ConnectConfig.Response AddUser(LoginUserEntity info, int isPos, string groupid, bool isErp, bool isApp, bool isMiniProgram,int isSaas,bool isRetry)
        {
            ConnectConfig.Response ret = new ConnectConfig.Response();
            using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {

                    // The same transaction is passed to the operator change and the group update,
                    // so both commit or roll back together.
                    var tran = db.BeginTransaction();

                    var op = new OperatorConfigHelper();
                    // The status from AddOperator is returned unchanged to Save.
                    ret.Status = op.AddOperator(info.TypeId, info.EId, isPos, isErp, isApp, isMiniProgram,isSaas, db, tran);

                    #region 添加用户组增加
                    // The group is updated only when user groups are enabled and groupid differs
                    // from "". A null groupid is not equal to "", so it still reaches the update.
                    if (UserConfigSetting.IfUseUserGroup && groupid != "")
                    {
                        UpdateOperatorGroup(groupid, info.EId, db, tran);
                    }
                    #endregion 
                    db.Commit();
                    return ret;
                }
                catch (Exception e)
                {
                    LogWrite.Exception(e);
                    // Rollback runs only if a transaction was started. The exception itself is
                    // only logged, and the caller sees status -9999 with an empty message.
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    return new ConnectConfig.Response() { Message = "", Status = -9999 };
                }

            }
        }
        /// <summary>
        /// 修改操作员
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public ConnectConfig.Response UpdateOperator(LoginUserEntity info, int isPos, string groupid, bool isErp, bool isApp, bool isMiniProgram,int isSaas,bool isRetry)
        {
            ConnectConfig.Response ret = new ConnectConfig.Response();
            using (IDbContext db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var tran = db.BeginTransaction();

                    // The status is the return value of Gp_ModifyOperatorType.
                    ret.Status = ModifyOperatorType(info.EId, isPos == 0 ? 1 : 0, isPos, isErp, isApp, isMiniProgram, isSaas,0, db, tran);

                    #region 添加用户组修改
                    if (UserConfigSetting.IfUseUserGroup && groupid != "")
                    {
                        UpdateOperatorGroup(groupid, info.EId, db, tran);
                    }
                    #endregion 
                    db.Commit();
                    // After commit, the in-memory online user of the current tenant gets the new
                    // flags, with POS true only when isPos is 1. If no tenant is online, this step
                    // is skipped.
                    var onlineUserManager = FrameWorks.IocInstance.Resolve<FrameWorks.RealTime.IOnlineUserManager>();
                    var onlineTenant = onlineUserManager.GetTenant(SessionManager.TenantId);
                    if (onlineTenant != null)
                    {
                        onlineTenant.GetUser(info.EId).UpdateUserType(isErp, isApp, isMiniProgram, isPos == 1 ? true : false);
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    // An exception thrown after the commit above also lands here and is reported
                    // as -9999, even though the database change has already been saved.
                    LogWrite.Exception(e);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    return new ConnectConfig.Response() { Message = "", Status = -9999 };
                }
            }
        }

        /// <summary>
        /// Sends the operator's flags to Gp_ModifyOperatorType inside the caller's transaction. POS
        /// goes as an int and the other flags as bools. The procedure's return value becomes the
        /// result, replacing whatever was passed in as rValue.
        /// </summary>
        private int ModifyOperatorType(int eid, int erp, int pos,bool isErp, bool isApp, bool isMiniProgram, int isSaas,int rValue, IDbContext db, System.Data.IDbTransaction tarn) 
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@EID", eid);
            paras.Add("@iserp", isErp);
            paras.Add("@ispos", pos);
            paras.Add("@isApp", isApp);
            paras.Add("@isSaas", isSaas);
            paras.Add("@isMiniProgram", isMiniProgram);
            rValue =  db.ExecuteReturnValueProcedure("Gp_ModifyOperatorType", paras, tarn);
            return rValue;
        }


        /// <summary>
        /// Assigns the operator to the given group through Gp_UpdateOperatorGroup inside the
        /// caller's transaction. The procedure's return value is ignored.
        /// </summary>
        private void UpdateOperatorGroup(string groupid, int eid, IDbContext db, System.Data.IDbTransaction tann)
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@EID", eid);
            paras.Add("@groupid", groupid);
            db.ExecuteReturnValueProcedure("Gp_UpdateOperatorGroup", paras, tann);
        }


        /// <summary>
        /// Returns true only when the first url read from Api_Info for ApiUseID 3 is non-empty. No
        /// row, or a null or empty url, gives false.
        /// </summary>
        private bool CheckAppUrl(IDbContext db)
        {
            string strSql = "select url from Api_Info where ApiUseID = 3";
            string result = db.Query<string>(strSql, transaction: db.Transaction).FirstOrDefault();
            if (!string.IsNullOrEmpty(result))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// etypeID is a comma-separated list split by f_split. For example, "A,B" sets
        /// IsMiniProgram on every login user whose employee Typeid is A or B.
        /// </summary>
        private void UpdateIsMiniprogram(string etypeID, int isMiniProgram,IDbContext db)
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@isMiniProgram", isMiniProgram);
            paras.Add("@etypeID", etypeID);
            string strSql = @"update a set IsMiniProgram = @isMiniProgram from Sys_Loginuser a inner join 
                            Bas_Employee b on a.EID = b.EID
                            where b.Typeid in (select a from f_split(@etypeID, ','))";
            db.Execute(strSql, paras, db.Transaction);
        }

        /// <summary>
        /// Loads the login users for the listed employee types, tags each with the session user's
        /// AGuid, and sends them as JSON to the mini-program service. It commits or rolls back the
        /// context's transaction depending on the remote status.
        /// </summary>
        private ConnectConfig.Response InsertAppUser(string etypeID, IDbContext db,System.Data.IDbTransaction tran)
        {
            ConnectConfig.Response ret = new ConnectConfig.Response();
            string strSql = @"select a.EID,phone as Account,uguid,@AGuid AGuid,a.Remarks from Sys_Loginuser a inner join 
                            Bas_Employee b on a.EID = b.EID
                            where b.Typeid in (select a from f_split(@etypeID, ','))";
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@etypeID", etypeID);
            paras.Add("@AGuid", SessionManager.GetLoginUserInfo().AGuid);

            var users = db.Query<MiniProgramUserEntity>(strSql, paras, db.Transaction).ToList();
            // With no matching users, it returns status 56 without committing or rolling back.
            if (users.Count < 1)
            {
                ret.Message = "没有可需要同步的小程序用户！";
                ret.Status = 56;
                return ret;
            }
            try
            {
                string token = MiniProgramBase.GetToken();
                if (!string.IsNullOrEmpty(token))
                {
                    var result = MiniProgramService.SaveMiniProgramUser(JsonExtensions.ToJsonString(users), token);
                    // Remote statuses 1 and 2 both count as success and commit. Any other status
                    // rolls back and returns 56 with the remote message.
                    if (result.Status == 1 || result.Status == 2)
                    {
                        db.Commit();
                        ret.Message = result.Message;
                        ret.Status = 0;
                        return ret;
                    }
                    else
                    {
                        db.Rollback();
                        ret.Message = result.Message;
                        ret.Status = 56;
                        return ret;
                    }
                }
                else
                {
                    // A missing token returns 56 and leaves the transaction as it is.
                    ret.Message = "获取小程序token错误,";
                    ret.Status = 56;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "添加用户出现错误！", ex);
                // Any exception, including one from the remote call, is logged and returned as
                // status 56 with a settings hint instead of being thrown.
                ret.Message = "小程序同步失败，请检查【小程序管理】-【连接设置】中的配置信息。";
                ret.Status = 56;
                return ret;
            }
        }

        /// <summary>
        /// 删除小程序用户
        /// </summary>
        /// <param name="UGuid"></param>
        /// <returns></returns>
        [WebMethod]
        public ConnectConfig.Response DeleteAppUser(string UGuid)
        {
            ConnectConfig.Response ret = new ConnectConfig.Response();
            if (string.IsNullOrEmpty(UGuid))
            {
                ret.Message = "没有需要同步的小程序！";
                ret.Status = 56;
                return ret;
            }
            try
            {
                string token = MiniProgramBase.GetToken();
                if (!string.IsNullOrEmpty(token))
                {
                    var result = MiniProgramService.BatchDeleteMiniProgramUser(UGuid, token);
                    if (result.Status == 1)
                    {
                        ret.Message = "小程序用户同步成功！";
                        ret.Status = 0;
                        return ret;
                    }
                    else
                    {
                        ret.Message = "同步删除小程序用户错误";
                        ret.Status = 56;
                        return ret;
                    }
                }
                else
                {
                    ret.Message = "获取小程序token错误！";
                    ret.Status = 56;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "删除用户出现错误！", ex);
                ret.Message = "小程序同步失败，请检查【小程序管理】-【连接设置】中的配置信息。";
                ret.Status = 56;
                return ret;
            }
        }





        #endregion

        #region 工具函数
        /// <summary>
        /// True only for a string that is "1" followed by exactly ten digits. For example,
        /// "12345678901" matches, while a 10-digit value or one with a "+" prefix does not. Null or
        /// empty gives false.
        /// </summary>
        private static bool IsMobile(string mobile)
        {
            if (string.IsNullOrEmpty(mobile) == true)
            {
                return false;
            }
            else
            {
                return Regex.IsMatch(mobile, @"^(1)\d{10}$");
            }
        }
        #endregion
    }
}
