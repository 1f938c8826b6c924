/*
 * Supplies the rows of an income or expense list report by running the stored procedure
 * Web_IncExpListQuery with the filters held in queryParams. SetQueryParams copies a new request's
 * filters onto that held object. Query then builds the procedure parameters from it and returns
 * the resulting table. AddSummaryItems names the three keys that the base totals for the summary
 * row.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    [Serializable]
    public class QueryIncExpListBaseDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<QueryIncExpListBasePageParam>
    {
        /// <summary>
        /// Holds the most recent query result; Query replaces it on every call and returns that
        /// same instance.
        /// </summary>
        DataTable table = new DataTable();
        HashObjectList table2 = new HashObjectList();

        /// <summary>
        /// The third base argument is true here, whereas the detail and trend providers pass false.
        /// </summary>
        public QueryIncExpListBaseDataProvider(QueryIncExpListBasePageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            table = new DataTable();
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // The procedure takes a number rather than the text. "income" becomes 0 and any
                // other value becomes 1, including a misspelt one. A null type throws here.
                param.Add("@QueryType", this.queryParams.type.ToString() == "income" ? 0 : 1);
                param.Add("@ATypeID", this.queryParams.atypeid);
                param.Add("@BillDateBegin", this.queryParams.startdate);
                param.Add("@BillDateEnd", this.queryParams.enddate);
                param.Add("@BTypeID", this.queryParams.btypeid);
                param.Add("@ETypeID", this.queryParams.etypeid);
                // Here stypeid is already a typeid, taken from the user settings by the list page.
                param.Add("@StypeID", this.queryParams.stypeid);
                // The operator comes from the session, not from queryParams.eid, so it always
                // reflects the signed-in user whatever eid the request carried.
                param.Add("@OperatorID", SessionManager.EID);
                try
                {
                    table = db.QueryDataTable("Web_IncExpListQuery", param);
                }
                catch (Exception e)
                {
                    // Any failure is rethrown as a plain Exception whose message holds a fixed
                    // prefix and the original exception's full text; the original is not kept as
                    // InnerException.
                    throw new Exception("数据查询错误！" + e);
                }
                return table;
            }
        }

        private void SetSummary(DataTable dt)
        {

        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("bytotal");
            items.Add("ljtotal");
            items.Add("kztotal");
        }

        /// <summary>
        /// Unlike the trend provider, no usercode or fullname is copied, because this query takes
        /// none.
        /// </summary>
        public override void SetQueryParams(QueryIncExpListBasePageParam argument)
        {
            // Values are copied onto the existing queryParams instead of replacing the reference,
            // so the object the base class already holds sees the new filters before the next
            // Query.
            queryParams.startdate = argument.startdate;
            queryParams.enddate = argument.enddate;
            queryParams.type = argument.type;
            queryParams.dbname = argument.dbname;
            queryParams.did = argument.did;
            queryParams.eid = argument.eid;
            queryParams.sid = argument.sid;
            queryParams.stypeid = argument.stypeid;
            queryParams.etypeid = argument.etypeid;
            queryParams.btypeid = argument.btypeid;
            queryParams.atypeid = argument.atypeid;
            queryParams.IsReporting = argument.IsReporting;
        }
    }
}
