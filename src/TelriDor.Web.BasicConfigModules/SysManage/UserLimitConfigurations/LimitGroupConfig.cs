/*
 * Backs the page that edits one limit group. Initialize uses the group id from the page parameters
 * to place three things in the page Context: the users outside the group, the users inside it, and
 * the group's id and name. Both user lists come from the same stored procedure, Web_GetOperator.
 * They differ only in the flag each data source sets, and both also send the group id and the
 * operator id that LimitGroupConfigPageParam takes from UserInfoSetting. Save is an Ajax web
 * method. It sends the group id, the name and a comma-joined list of member EIds to
 * Gp_SaveLimitGroup inside one transaction, and rolls back and rethrows as MessageException on any
 * failure.
 */
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate.SysManage.UserLimitConfigurations;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class LimitGroupConfig : ParamsPagerController<LimitGroupConfigPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // GetItemList(0, 0) ignores both paging arguments, so the whole list is loaded at
            // once. The call also sets the count that GetItemCount later reports.
            Context["UNGroupedUsersource"] = new UNGroupedUserSource(base.pageParams).GetItemList(0, 0);
            Context["GroupedUserSource"] = new GroupedUserSource(base.pageParams).GetItemList(0, 0);
            // A Ugid of 0 makes getGroup return null, so the page then gets no group object.
            Context["obj"] = getGroup(pageParams.Ugid);

        }
        /// <summary>
        /// 获取组别信息
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public IHashObject getGroup(int groupid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Group id 0 returns null before any query is sent.
                if (groupid == 0)
                {
                    return null;
                }
                // Reads the group's id (aliased from _ID) and its name. SelectFirstRow yields only
                // the first matching row.
                string sql = string.Format("select _ID as id,LimitGroupName from Sys_LimitGroup where _ID={0}", groupid);
                return db.SelectFirstRow(sql);
            }
        }
        [Galbenia.Web.Ajax.WebMethod]
        public bool Save(LimitGroupEntity info)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                try
                {
                    // The transaction is begun on db, and Commit and Rollback below also go
                    // through db, each guarded by HasBeginTransaction.
                    IDbTransaction tran = db.BeginTransaction();
                    
                    string groupuser = string.Empty;
                    // With no members the list stays empty, so the procedure gets an empty string.
                    // For example, members with EId 3 and 7 give "3,7".
                    if (info.GroupUser.Count > 0)
                        groupuser = string.Join(",", info.GroupUser.Select(item => item.EId.ToString()));

                    p.Add("ID", info.Id);
                    p.Add("limitgroupname", info.LimitGroupName);
                    p.Add("groupUserList", groupuser);
                    // The procedure's return value is not checked, so only an exception counts as
                    // failure here.
                    db.ExecuteReturnValueProcedure("Gp_SaveLimitGroup", p, tran);

                    if (db.HasBeginTransaction())
                        db.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    LogWrite.Exception(ex);
                    if (db.HasBeginTransaction())
                        db.Rollback();
                    // The full exception is logged first, and the caller receives only its message
                    // wrapped in MessageException.
                    throw new MessageException(ex.Message);
                }
            }
        }

    }

    [Serializable]
    public class UNGroupedUserSource : Galbenia.Web.Script.CustomDbPagerDataSource
    {
        /// <summary>
        /// Holds the row count from the last GetItemList call. It stays 0 until that call runs, and
        /// is 0 when the procedure returns null.
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// Starts as a fresh parameter object, so OperateId comes from the current user at
        /// construction while only Ugid is copied from the page.
        /// </summary>
        protected LimitGroupConfigPageParam Params { get; set; } = new LimitGroupConfigPageParam();

        public UNGroupedUserSource(LimitGroupConfigPageParam pageParams)
        {
            Params.Ugid = pageParams.Ugid;
            // Flag 2 is the only difference from GroupedUserSource, which sends 1 with otherwise
            // identical parameters.
            Params.Flag = 2;
        }

        public override object GetItemList(int first, int count)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@ugid", Params.Ugid);
                p.Add("@flag", Params.Flag);
                p.Add("@operatorId", Params.OperateId);
                var list = db.QueryDataTable("Web_GetOperator", p, commandType: CommandType.StoredProcedure);
                // A null table gives 0. Otherwise the count is the full row count, since no paging
                // is applied.
                _count = list == null ? 0 : list.Rows.Count;
                return list;
            }
        }
        /// <summary>总数量</summary>
        public override int GetItemCount()
        {
            // Only meaningful after GetItemList has run on this instance.
            return _count;
        }
    }

    [Serializable]
    public class GroupedUserSource : Galbenia.Web.Script.CustomDbPagerDataSource
    {
        private int _count=0;
        protected LimitGroupConfigPageParam Params { get; set; } = new LimitGroupConfigPageParam();
        public GroupedUserSource(LimitGroupConfigPageParam pageParams)
        {
            Params.Ugid = pageParams.Ugid;
            // Flag 1; the query is otherwise the same as in UNGroupedUserSource.
            Params.Flag = 1;
        }
        public override object GetItemList(int first, int count)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@ugid", Params.Ugid);
                p.Add("@flag", Params.Flag);
                p.Add("@operatorId", Params.OperateId);
                var list = db.QueryDataTable("Web_GetOperator", p, commandType: CommandType.StoredProcedure);
                _count = list == null ? 0 : list.Rows.Count;
                return list;
            }
        }
        /// <summary>总数量</summary>
        public override int GetItemCount()
        {
            return _count;
        }
    }

    /// <summary>
    /// 用户限额参数
    /// </summary>
    [Serializable]
    public class LimitGroupConfigPageParam : PageBaseParams
    {
        /// <summary>
        /// 构造
        /// </summary>
        public LimitGroupConfigPageParam()
        {
            // Every new instance takes OperateId from the logged-in user's type id, without the
            // page having to set it.
            OperateId = UserInfoSetting.UserTypeID;
        }
        /// <summary>
        /// 操作员Id
        /// </summary>
        public string OperateId { get; set; }
        /// <summary>
        ///传入条件的公共字段 
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        ///传入条件的公共字段 
        /// </summary>
        public int Ugid { get; set; }
    }
}
