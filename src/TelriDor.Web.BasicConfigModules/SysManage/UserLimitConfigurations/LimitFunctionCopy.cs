/*
 * Copies function rights from one user group, or from one operator, to the groups or operators
 * picked from a list. Initialize reads Flag to choose the mode: -2 means group mode, and any other
 * value means operator mode. It then sets the page texts and gives the page parameters to a data
 * provider that lists every candidate target except the source. Save sends the source, the
 * comma-separated target ids and the copy type to a stored procedure inside a transaction,
 * commits, and then drops cached rights. If anything throws, Save logs the exception, rolls back
 * any open transaction and returns false.
 */
using System;
using System.Collections.Generic;
using Galbenia.Common;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using JalviTec.Standard;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class LimitFunctionCopy : ParamsPagerController<LimitFunctionCopyPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Only -2 selects group mode; 0 and every other value fall through to operator mode.
            if (pageParams.Flag == -2)
            {
                Context["title"] = "用户组功能权限复制";
                Context["text"] = string.Format("将用户组【{0}】的功能权限复制到所选中的用户组上", pageParams.LimitGroupName);
                Context["caption"] = "用户组名称";
            }
            else
            {
                Context["title"] = "操作员功能权限复制";
                Context["text"] = string.Format("将操作员【{0}】的功能权限复制到所选中的操作员上", pageParams.FullName);
                Context["caption"] = "操作员名称";
            }
            // Both source ids are put on the page whatever the mode; they match Save's flag,
            // limitgroupid and eid parameters.
            Context["Flag"] = (int) pageParams.Flag;
            Context["LimitGroupID"] = pageParams.LimitGroupID;
            Context["EID"] = pageParams.EID;
            // The provider keeps the same pageParams object and picks its query from the same
            // Flag, so the list always matches the title.
            Context["dataSource"] = new LimitFunctionCopyDataProvider(pageParams);
        }

        /// <summary>
        /// 保存方案
        /// </summary>
        [WebMethod]
        public bool Save(int flag, int limitgroupid, int eid, string copyids, int copytype)
        {
            // A new context is created on each call, and the using block disposes it even when the
            // catch block returns false.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                try
                {
                    // The transaction is opened before anything else, so a failure in the
                    // procedure or the commit reaches the rollback in the catch.
                    var transbaction = dbContext.BeginTransaction();
                    parameters.Add("@flag", flag);
                    parameters.Add("@limitgroupid", limitgroupid);
                    parameters.Add("@eid", eid);
                    // The target ids go to the procedure as one unsplit string, for example
                    // "12,15,20".
                    parameters.Add("@copyids", copyids);
                    parameters.Add("@copytype", copytype);

                    // The procedure's return value is not checked; success means only that no
                    // exception was thrown.
                    dbContext.ExecuteReturnValueProcedure("GP_CopyLimitFunction", parameters, transbaction);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Commit();
                    }

                    // Cached rights are cleared only after the commit, so the cache is never
                    // reloaded with uncommitted data. In group mode the ids are group ids, so every
                    // user's cached rights are dropped; otherwise each id is an operator id. A
                    // non-numeric id throws here, after the commit, so false can be returned
                    // although the copy was saved.
                    if (flag == -2)
                    {
                        LimitSetting.RemoveAll(SessionManager.TenantId, SessionManager.CompanyID);
                        return true;
                    }
                    // Splitting "12,15" gives "12" and "15", and each is converted and invalidated
                    // in turn.
                    var tEids = new List<string>(copyids.Split(new[] {','}));
                    foreach (var tEid in tEids)
                    {
                        LimitSetting.InvalidateUserCache(Convert.ToInt32(tEid));
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is logged before rollback, so it is recorded even if rollback
                    // throws as well.
                    LogWrite.Exception(ex);
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Serializable because the serializable data provider holds a reference to an instance of this
    /// class.
    /// </summary>
    [Serializable]
    public class LimitFunctionCopyPageParam : PageBaseParams
    {
        public LimitFunctionCopyPageParam()
        {
            // Defaults to the signed-in operator when the object is constructed.
            OperateId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperateId { get; set; }
        /// <summary>
        /// -2 means group mode; any other value means operator mode.
        /// </summary>
        public int Flag { get; set; }
        public int LimitGroupID { get; set; }
        public string LimitGroupName { get; set; }
        public int EID { get; set; }
        public string FullName { get; set; }
    }
    /// <summary>
    /// 功能权限方案数据提供者
    /// </summary>
    [Serializable]
    public class LimitFunctionCopyDataProvider : DbPagerDataSource
    {
        protected LimitFunctionCopyPageParam Params { get; set; }

        public LimitFunctionCopyDataProvider(LimitFunctionCopyPageParam pageParams)
        {
            this.Params = pageParams;
        }

        /// <summary>
        /// Both branches return an ID column and a full-name column, so the list binds the same way
        /// in either mode. Group mode lists the other groups in ShowOrder order. Operator mode
        /// lists the other login users joined to their employees, leaves out employee type '00001',
        /// and sorts by eid.
        /// </summary>
        protected override DataTable DoQuery()
        {
            DataTable retData;
            using (var db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                if (Params.Flag == -2)
                {
                    // The source id is an int formatted into the SQL; for example, LimitGroupID 5
                    // gives "_ID <> 5", which keeps the source group out of the targets.
                    var condition =
                        string.Format("SELECT _ID AS ID,LimitGroupName AS FULLNAME FROM Sys_LimitGroup WHERE _ID <> {0} ORDER BY ShowOrder",
                                      Params.LimitGroupID);
                    retData = db.ExecuteSQL(condition);
                }
                else
                {
                    var condition =
                        string.Format(
                            @"SELECT LU.eid AS ID,E.FullName FROM Sys_LoginUser LU
                                                                INNER JOIN Bas_Employee E ON LU.eid=E.Eid
                                                                WHERE LU.eid <>{0} AND E.typeid <> '00001' ORDER BY LU.eid", Params.EID);
                    retData = db.ExecuteSQL(condition);
                }
            }

            return retData;
        }

        /// <summary>
        /// The incoming queryParams are ignored; only OperateId is refreshed from the session.
        /// </summary>
        public override void SetQueryParams(IHashObject queryParams)
        {
            this.Params.OperateId = SessionManager.EID;
        }
    }
}
