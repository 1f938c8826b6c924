/*
 * Handles employee login accounts: changing a password, reading the login record, checking a
 * stored password hash, creating and removing logins, and reading an employee's current auditing
 * scheme name. ModifyPassword, GetLoginUser, IsPasswordCorrect and GetAuditingName each resolve
 * IDbContextFactory from IocInstance and dispose their own context per call. AddOperator and
 * RemoveOperator instead work inside a context and transaction owned by the caller, and report
 * results as integer codes. ModifyPassword hashes the original password with GetMd5 and checks it
 * through IsPasswordCorrect against the stored value.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.DataValidate.SysManage.UserLimitConfigurations;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class OperatorConfigHelper
    {

        /// <summary>
        /// 修改个人密码
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ResultInfo ModifyPassword(ModifyOpertorPasswordDto dto)
        {
            ResultInfo       ri  = new ResultInfo();
            try
            {
                // 原密码校验通过后才修改（管理员修改他人密码不校验原密码，同页面）
                int eid = dto.EID;
                int index = -1;
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // A null original password becomes an empty string before hashing, so a
                    // missing OrgPwd fails the comparison instead of reaching GetMd5 as null.
                    string md5pass = (dto.OrgPwd ?? string.Empty).GetMd5();
                    // The original password is checked in every case except an admin changing
                    // another user's password. For example, admin EID 1 editing EID 5 skips the
                    // check, but admin EID 1 editing EID 1 must match.
                    if ((!SessionManager.IsAdmin || eid == SessionManager.EID) && !IsPasswordCorrect(eid, md5pass))
                    {
                        ri.Error("原密码错误！");
                        return ri;
                    }
                    string md5newPass = dto.NewPwd.GetMd5();
                    SqlDbParameters parameter = new SqlDbParameters();
                    parameter.Add("@eid", eid);
                    // The new hash is trimmed before storing, and IsPasswordCorrect trims both
                    // sides when it compares.
                    parameter.Add("@Pass", md5newPass.Trim());
                    parameter.Add("@isApply", dto.IsApplyAllUser);
                    parameter.Add("@operator", dto.Operator);
                    index = db.ExecuteReturnValueProcedure("Gp_UpdatePass", parameter);
                }
                // Only a return value of 0 from Gp_UpdatePass counts as success; any other value
                // reports failure.
                if (index == 0) { ri.Success("密码修改成功！"); }
                else { ri.Error("密码修改失败！"); }

                return ri;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and their message is returned in the ResultInfo instead of
                // being rethrown.
                IocInstance.Log.Error(ex);
                ri.Error(ex.Message);
                return ri;
            }
        }

        /// <summary>
        /// 获取当前登录用户的基本信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public SysLoginUserEntity GetLoginUser(int eid)
        {
            string sql = @" SELECT TOP 1 l.LogNum,l.EID,l.IsSys,l.[password],e.UserCode,e.FullName,e.typeid 
                            FROM Sys_Loginuser l INNER JOIN Bas_Employee e ON l.EID=e.EID
                            WHERE l.EID = @eid";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@eid", eid);
                // TOP 1 together with FirstOrDefault yields null when no login row joins to an
                // employee with this EID.
                return db.Query<SysLoginUserEntity>(sql, p).FirstOrDefault();
            }
        }

        /// <summary>
        /// 根据账套员工ID+原密码获取数据
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool IsPasswordCorrect(int eid, string password)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@eid", eid);
                // The subquery matches only when the EID also exists in Bas_Employee; otherwise no
                // row is found and the method returns false.
                var result = db.SelectFirstRow("SELECT eid,[password],IsSys FROM Sys_LoginUser WHERE eid =(select eid from Bas_Employee where eid= @eid)", p);
                if (result == null)
                {
                    return false;
                }

                // Both values are trimmed and compared case-sensitively, so the caller must pass
                // the hash in the same letter case as it is stored.
                return result.GetValue<string>("password", "").Trim() == (password ?? "").Trim();
            }
        }
        /// <summary>
        /// The caller owns db and tran. The method returns 0 on success, a nonzero procedure code
        /// on failure and -2 on an exception, rolling back on every failure path.
        /// </summary>
        public int AddOperator(string etypeID, int EID, int isPos, bool isErp, bool isApp, bool isMiniProgram, int isSaas,
            IDbContext db, IDbTransaction tran)
        {
            try
            {
                int ext;
                var param = new SqlDbParameters();
                param.Add("@szETypeID", etypeID);
                param.Add("@EID", SessionManager.EID);
                param.Add("@isPos", isPos);
                param.Add("@isErp", isErp);
                param.Add("@isApp", isApp);
                param.Add("@isMiniProgram", isMiniProgram);
                param.Add("@isSaas", isSaas);
                // @ID is an output parameter; its value after Gp_AddNewLogin becomes the result
                // code checked below.
                param.Add("@ID", 0, DbType.Int32, direction: ParameterDirection.Output);

                db.Execute("Gp_AddNewLogin", param, tran, commandType: CommandType.StoredProcedure);
                ext = param.Get<int>("@ID");
                // On 0, the default user range and then the default limits are applied in that
                // order. A nonzero code from either step rolls back and is returned.
                if (ext == 0)
                {
                    ext = db.ExecuteReturnValueProcedure("GP_UserRange_DefaultSetting", null, tran);
                    if (ext != 0)
                    {
                        db.Rollback();
                        return ext;
                    }

                    var peram = new SqlDbParameters();
                    peram.Add("@Operator", etypeID);
                    peram.Add("@limits", "2614,2616,2617,2618,2620,2621,2624,2628,2629,2630,2631,2935");
                    peram.Add("@flag", 1);

                    ext = db.ExecuteReturnValueProcedure("GP_SetDefaulHaveLimit", peram, tran);
                    if (ext != 0)
                    {
                        db.Rollback();
                        return ext;
                    }
                }
                else
                {
                    // A nonzero code from Gp_AddNewLogin rolls back the transaction and is
                    // returned unchanged.
                    db.Rollback();
                }

                return ext;

            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                db.Rollback();
                return -2;
            }
            finally
            {
                // This runs after success, failure and exceptions alike, so cached limit settings
                // are refreshed in every case.
                LimitSetting.InvalidateCache();
            }
        }

        /// <summary>
        /// Runs inside db.Transaction and neither commits nor rolls back, leaving that to the
        /// caller. It returns the Gp_RemoveLogin value, or -9999 if an exception occurs.
        /// </summary>
        public int RemoveOperator(int eid, IDbContext db)
        {
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@EID", eid);
                param.Add("@index", 0, DbType.Int32, direction: ParameterDirection.Output);
                var result = db.ExecuteReturnValueProcedure("Gp_RemoveLogin", param, db.Transaction);

                // Only a non-negative result from Gp_RemoveLogin deletes the user's limit rows and
                // third-party login bindings in the same transaction.
                if (result >= 0)
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@EID", eid);
                    db.Execute("delete Sys_LoginUserLimit where EID=@EID", p, db.Transaction);
                    db.Execute("delete Bas_ThirdLogin where EID=@EID", p, db.Transaction);
                }


                return result;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                return -9999;
            }
        }
        /// <summary>
        /// 获取审核方案名称
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public string GetAuditingName(int eid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // IsHistory=0 restricts the lookup to schemes that are not historical. If
                    // several rows match, ExecuteScalar returns the name from the first one.
                    string sql = @"SELECT AuditingName FROM Sys_Auditing A 
                                  INNER JOIN Sys_Auditing_Person B ON A.AuditingID = B.AuditingID WHERE B.EID = @EID
                                  AND A.IsHistory=0";
                    SqlDbParameters tParms = new SqlDbParameters();
                    tParms.Add("@EID", eid);
                    return db.ExecuteScalar<string>(sql, tParms);
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    // Unlike the other methods, the exception is rethrown after logging, so the
                    // caller has to handle it.
                    throw;
                }
            }
        }
    }
}
