/*
 * Supplies grid data for a reconciliation line report by running the stored procedure
 * Web_QueryEmployeeWldzLine with filters held in a serializable parameter object. The provider
 * keeps the page's parameter object, SetQueryParams copies a newer filter set into it field by
 * field, and Query builds the SQL parameters from whatever that object holds at the time. Each
 * query opens its own database context and disposes it before the table is returned.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace TelriDor.Web.ReportModules.Arap.ArApPTypeList
{
    /// <summary>
    /// Data provider for the employee reconciliation line report. It reads from
    /// Web_QueryEmployeeWldzLine.
    /// </summary>
    [Serializable]
    public class PTypeLineDataProvider : MemoryDataProviderBase<PTypeLinePageParam>
    {
        /// <summary>
        /// The connection string comes from the current session, so the provider queries that
        /// session's database.
        /// </summary>
        public PTypeLineDataProvider(PTypeLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString
            , queryParams, true)
        {
        }
        /// <summary>
        /// Null string filters, including UserCode and FullName, are sent as empty strings. Did is
        /// not sent at all.
        /// </summary>
        protected override DataTable Query()
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@ENDDate", queryParams.EndDate);
            parameter.Add("@bid", queryParams.BId.AsEmptyIfNull());
            parameter.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            parameter.Add("@cid", queryParams.Cid.AsEmptyIfNull());          
            parameter.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            parameter.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameter.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            // The operator sent is always the session's employee, not queryParams.OperatorId, so
            // the OperatorId copied in SetQueryParams does not change the results.
            parameter.Add("@OperatorID", SessionManager.EID); 
            parameter.Add("@EtypeFlag", queryParams.EtypeFlag);
            // Ntype keeps its value from construction, because SetQueryParams never overwrites it.
            parameter.Add("@nType", queryParams.Ntype);
            parameter.Add("@ShowZero ", queryParams.ShowZero);
            // @STypeId is added a second time with the same Sid value, so whichever entry the
            // procedure receives, the filter is the same.
            parameter.Add("@STypeId", queryParams.Sid.AsEmptyIfNull());
            parameter.Add("@Bhys", queryParams.Bhys.AsEmptyIfNull());
            System.Data.DataTable data = new System.Data.DataTable();
            // The context is disposed when the using block ends, but the filled table is still
            // returned after that.
            using (var db = this.DbContextFactory.Create())
            {
                data = db.QueryDataTable("Web_QueryEmployeeWldzLine", parameter);
            }
            return data;
        }
        /// <summary>
        /// Ntype, UserCode and FullName are not refreshed here, so they keep the values given at
        /// construction.
        /// </summary>
        public override void SetQueryParams(PTypeLinePageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            // Did, Unit and Option are never sent to the procedure, so copying Did and Unit here
            // does not change the query.
            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Bhys = argument.Bhys;
            queryParams.ShowZero = argument.ShowZero;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
            queryParams.EtypeFlag = argument.EtypeFlag;
        }
    }
    /// <summary>
    /// Filter values for the line report. OperatorId defaults to the session's employee id.
    /// </summary>
    [Serializable]
    public class PTypeLinePageParam : PageBaseParams
    {
        public PTypeLinePageParam()
        {
            // The id is read when the object is constructed, so it is the employee id of the
            // session that was current at that point.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int? EtypeFlag { get; set; }
        public string Bhys { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? Ntype { get; set; }
    }
}
