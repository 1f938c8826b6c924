/*
 * Saves and deletes range limits for a user or a user group through stored procedures. Each public
 * method opens its own context from the factory and runs inside one transaction. It calls an
 * insert or delete procedure first. For a group, it then calls a copy procedure that pushes the
 * group's limits down to its members. The first negative result rolls back and is returned. After
 * a commit, both methods clear the cached permissions of the affected users, which
 * getUserListByUserGroup finds. The constructor's context serves only that lookup, because
 * SaveSettings and RemoveSettings each declare a local context with the same name that hides the
 * field.
 */
using System;
using JalviTec.Standard;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;

/// <summary>
///里获取当前用户权限和范围数据 的摘要说明
/// </summary>
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class MultiLevelRangeSettingsHelper
    {
        /// <summary>
        /// Only getUserListByUserGroup reads this context, since both public methods hide it with a
        /// local context of the same name.
        /// </summary>
        private IDbContext dbContext;

        public MultiLevelRangeSettingsHelper(IDbContext objdbContext)
        {
            dbContext = objdbContext;
        }

        /// <summary>
        /// 获得用户组下的所有用户ID
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private IHashObjectList getUserListByUserGroup(HashObject data)
        {
            bool isUserGroup = data.GetValue<bool>("isusergrouplimit", false);
            IHashObjectList userList = new HashObjectList();
            // Without the group flag the list holds one row carrying data's eid, so only that
            // user's cache is cleared.
            if (!isUserGroup)
            {
                IHashObject tempRow = new HashObject();
                tempRow["eid"] = data["eid"];
                userList.Add(tempRow);
                return userList;
            }
            SqlDbParameters parameters = new SqlDbParameters();
            // For a group, the key is etypeID rather than eid, and members listed in
            // Sys_LimitGroupLoginuser are returned only when they also exist in Sys_LoginUser.
            parameters.Add("@LimitGroupID", data["etypeID"]);
            userList = dbContext.Select(@"select eid FROM Sys_LoginUser where EID IN(
                                                                            select EID FROM Sys_LimitGroupLoginuser WHERE LimitGroupID = @LimitGroupID)",
                    parameters, null, null, CommandType.Text);
            return userList;
        }

        /// <summary>
        /// 清空用户权限缓存
        /// </summary>
        /// <param name="list"></param>
        private void InvalidateUserCache(IHashObjectList list)
        {
            foreach (IHashObject row in list)
            {
                // A row without eid reads as 0, and every cache entry is cleared under the current
                // session's account and company.
                UserInfoSetting.InvalidateUserCache(row.GetValue<int>("eid", 0), SessionManager.AccountId(), SessionManager.CompanyID);
            }
        }
        /// <summary>
        /// 多级独立控制设置权限
        /// </summary>
        /// <param name="data"></param>
        public int SaveSettings(HashObject data)
        {
            int type = Convert.ToInt32(data["type"]);
            // The cast requires eid to be a boxed int. A missing or differently typed value throws
            // here, before the try, so the exception reaches the caller unlogged.
            int eid = (int)data["eid"]; //用户id
            string typeId = data["typeID"].ToString();
            bool isUserGroup = data.GetValue<bool>("isusergrouplimit", false);
            int returnValue;

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // For 00000, a check procedure runs with the session's EID before any transaction
                // starts and outside the try. Its result is not read.
                if (typeId == "00000")
                {
                    SqlDbParameters parameters1 = new SqlDbParameters();
                    parameters1.Add("@Type", type);
                    parameters1.Add("@TypeIDs", typeId);
                    parameters1.Add("@EID", SessionManager.EID);
                    dbContext.ExecuteNonQueryProcedure("Web_CheckSelectLimitIsAll", parameters1);
                }
                try
                {
                    IDbTransaction transantion = dbContext.BeginTransaction();

                    #region 判断采购不包含总经理权限,有一个“全部”则保存一个全部数据

                    // Type 2 uses its own procedure with six extra flags, and each flag defaults
                    // to 1 when data lacks it.
                    if (type == 2)
                    {
                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@eid", eid);
                        parameters1.Add("@Type", type);
                        parameters1.Add("@TypeIDs", typeId);
                        parameters1.Add("@isusergrouplimit", isUserGroup);
                        parameters1.Add("@IsAll", data.GetValue<int>("isall", 1));
                        parameters1.Add("@IsAddNew", data.GetValue<int>("isaddnew", 1));
                        parameters1.Add("@IsCanModify", data.GetValue<int>("iscanmodify", 1));
                        parameters1.Add("@IsClassify", data.GetValue<int>("isclassify", 1));
                        parameters1.Add("@IsStop", data.GetValue<int>("isstop", 1));
                        parameters1.Add("@IsDelete", data.GetValue<int>("isdelete", 1));
                        returnValue = dbContext.ExecuteReturnValueProcedure("GP_PtypeUserRange_Insert", parameters1, transantion);
                    }
                    else
                    {
                        //操作类型为经理，业务经理，默认保存为全部
                        if ((0 == type && typeId == "00001") ||
                            (1 == type && typeId == "00002"))
                        {
                            // Type 0 with 00001, and type 1 with 00002, are stored as 00000. For
                            // example, type 1 with typeID 00002 sends @TypeIDs = 00000.
                            typeId = "00000";
                        }

                        SqlDbParameters parameters1 = new SqlDbParameters();
                        parameters1.Add("@eid", eid);
                        parameters1.Add("@Type", type);
                        parameters1.Add("@TypeIDs", typeId);
                        parameters1.Add("@isusergrouplimit", isUserGroup);
                        // Type 16 goes to the bank range procedure, and every other type except 2
                        // goes to the general user range procedure.
                        returnValue = dbContext.ExecuteReturnValueProcedure((type == 16 ? "GP_BankRange_Insert" : "GP_UserRange_Insert"), parameters1, transantion);
                    }
                    #endregion
                    // A negative return counts as failure, so the transaction is rolled back and
                    // that code is returned unchanged.
                    if (returnValue < 0 && dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                        return returnValue;
                    }
                    //如果是用户组，则需要更改组内所有用户限制
                    if (isUserGroup)
                    {
                        SqlDbParameters parameters2 = new SqlDbParameters();
                        parameters2.Add("@eid", eid);
                        parameters2.Add("@Type", type);
                        // For a group, the copy procedure's result overwrites returnValue, so
                        // success is judged on that result and not on the insert's.
                        returnValue = dbContext.ExecuteReturnValueProcedure("Gp_UgLimitCopyToLoginUser", parameters2, transantion);
                    }
                    if (returnValue < 0 && dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                        return returnValue;
                    }
                    //保存成功后提交
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }
                    // Caches are cleared only after the commit, and if this step throws, the catch
                    // still reports -1.
                    InvalidateUserCache(getUserListByUserGroup(data));
                }
                catch (Exception e)
                {
                    LogWrite.Exception(e);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    // Any exception is logged and reported as -1, which has the same sign as a
                    // procedure failure code.
                    returnValue = -1;
                }
                // On success this is the last procedure's return value, so callers should check
                // for a negative result rather than a specific code.
                return returnValue;
            }
        }

 
        /// <summary>
        /// 删除多级独立控制设置权限
        /// </summary>
        /// <param name="data"></param>
        public int RemoveSettings(HashObject data)
        {
            int type = Convert.ToInt32(data["type"]);
            int eid = (int)data["eid"]; //用户id
            string typeId = data["typeID"].ToString();
            bool isUserGroup = data.GetValue<bool>("isusergrouplimit", false);
            int returnValue;

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Unlike SaveSettings, this method calls Rollback and Commit without first
                    // checking HasBeginTransaction.
                    IDbTransaction transantion = dbContext.BeginTransaction();
                    //分支管理为银行分支的话，存储过程不同
                    SqlDbParameters parameters1 = new SqlDbParameters();
                    parameters1.Add("@eid", eid);
                    parameters1.Add("@Type", type);
                    // The delete procedures take @TypeID, while the insert procedures take
                    // @TypeIDs. No 00000 check or remapping happens on delete.
                    parameters1.Add("@TypeID", typeId);
                    parameters1.Add("@isusergrouplimit", isUserGroup);
                    returnValue = dbContext.ExecuteReturnValueProcedure((type == 16 ? "GP_BankRange_Del" : "GP_UserRange_Del"), parameters1, transantion);
                    // A negative delete result stops the method before the group copy and returns
                    // that code.
                    if (returnValue < 0)
                    {
                        dbContext.Rollback();
                        return returnValue;
                    }

                    //如果是用户组，则需要更改组内所有用户限制
                    if (isUserGroup)
                    {
                        SqlDbParameters parameters2 = new SqlDbParameters();
                        parameters2.Add("@eid", eid);
                        parameters2.Add("@Type", type);
                        // The copy runs after the delete so group members receive the group's
                        // remaining limits, and its result replaces the delete's.
                        returnValue = dbContext.ExecuteReturnValueProcedure("Gp_UgLimitCopyToLoginUser", parameters2, transantion);
                    }
                    if (returnValue < 0)
                    {
                        dbContext.Rollback();
                        return returnValue;
                    }
                    dbContext.Commit();
                    // As in SaveSettings, the user list comes from data after the commit, so group
                    // members are looked up with etypeID.
                    InvalidateUserCache(getUserListByUserGroup(data));
                }
                catch (Exception e)
                {
                    LogWrite.Exception(e);
                    // Every exception is logged, rolled back and turned into -1.
                    dbContext.Rollback();
                    returnValue = -1;
                }
                return returnValue;
            }
        }

     }
}
