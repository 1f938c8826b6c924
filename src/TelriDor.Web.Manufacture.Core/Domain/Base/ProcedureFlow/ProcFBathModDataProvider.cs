/*
 * Runs a stored-procedure query over procedure-flow records and returns the rows as a DataTable
 * for the in-memory provider base. Query builds its parameters from the ProcFBathModParam held in
 * queryParams plus the current session's employee ID, so queryParams must be set before Query
 * runs. AddSummaryItems registers two column names for totals.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    /// <summary>
    /// 工序流转数据提供
    /// </summary>
    [Serializable]
    public class ProcFBathModDataProvider : MemoryDataProviderBase<ProcFBathModParam>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="firstSkipQuery"></param>
        public ProcFBathModDataProvider(ProcFBathModParam param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {

        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(ProcFBathModParam argument)
        {
            // Replaces the stored parameter object outright, so any later Query call uses these
            // values.
            this.queryParams = argument;
        }

        /// <summary>
        /// 查询数据库
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            // Every filter field is passed as given, with no trimming or empty-to-null step here;
            // Ifaudit arrives as -1 unless the caller changed the param class default.
            var sqlParam = new SqlDbParameters();
            sqlParam.Add("@usercode", this.queryParams.Usercode);
            sqlParam.Add("@fullname", this.queryParams.Fullname);
            sqlParam.Add("@ProcedureIds", this.queryParams.ProcedureIds);
            sqlParam.Add("@WorkGroupIds", this.queryParams.WorkGroupIds);
            sqlParam.Add("@Eids", this.queryParams.Eids);
            sqlParam.Add("@Pids", this.queryParams.Pids);
            sqlParam.Add("@Comment", this.queryParams.Comment);
            sqlParam.Add("@explains", this.queryParams.Explains);
            sqlParam.Add("@ifaudit", this.queryParams.Ifaudit);
            // The operator ID is taken from the session, not from the param object, so callers
            // cannot choose it.
            sqlParam.Add("@operateid", SessionManager.EID);
            DataTable result;
            // The context is created per call and disposed by the using block once the query
            // returns.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = db.QueryDataTable("Web_QueryProcedureDetail", sqlParam, null, 120, CommandType.StoredProcedure, true);
            }

            return result;
        }

        /// <summary>
        /// 增加统计项目
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names are the result columns registered for totals.
            items.Add("salaryhor");
            items.Add("salary");
        }
    }
}
