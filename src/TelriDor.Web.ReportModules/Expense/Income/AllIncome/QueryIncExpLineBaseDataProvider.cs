/*
 * Runs the query behind the line report. Query converts stypeid from a SID to a bas_stype typeid.
 * It then passes the filters, dates, session operator and the code and name filters to the
 * Web_IncExpLineQuery stored procedure and returns the resulting table, which is also kept in the
 * table field. SetQueryParams copies every filter across, so a refresh can change any of them,
 * unlike the detail provider.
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
    public class QueryIncExpLineBaseDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<QueryIncExpLineBasePageParam>
    {
        /// <summary>
        /// Holds the most recent query result and is reassigned on each successful Query.
        /// </summary>
        DataTable table = new DataTable();
        HashObjectList table2 = new HashObjectList();

        public QueryIncExpLineBaseDataProvider(QueryIncExpLineBasePageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            table = new DataTable();
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@QueryType", this.queryParams.type.ToString() == "income" ? 0 : 1);
                param.Add("@ATypeID", this.queryParams.atypeid);
                param.Add("@BillDateBegin", this.queryParams.startdate);
                param.Add("@BillDateEnd", this.queryParams.enddate);
                param.Add("@BTypeID", this.queryParams.btypeid);
                param.Add("@ETypeID", this.queryParams.etypeid);
                // Convert.ToInt32 turns a null stypeid into 0 and throws FormatException for
                // non-numeric text. The SID lookup opens its own database context, separate from
                // db.
                param.Add("@StypeID", GetStypeid(Convert.ToInt32(this.queryParams.stypeid))["typeid"]);
                param.Add("@OperatorID", SessionManager.EID);
                // usercode and fullname become the code and name filters for the stored procedure.
                param.Add("@FilterCode", this.queryParams.usercode);
                param.Add("@FilterName", this.queryParams.fullname);

                try
                {
                    table = db.QueryDataTable("Web_IncExpLineQuery", param);
                }
                catch (Exception e)
                {
                    // The rethrown Exception carries the original exception's text in its message,
                    // not as its inner exception.
                    throw new Exception("数据查询错误！" + e);
                }
                return table;
            }
        }

        public IHashObject GetStypeid(int sid)
        {
            IHashObject oneRow = null;
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@sid", sid);
                oneRow = db.SelectFirstRow("select typeid from bas_stype where SID = @sid", param);
            }
            return oneRow;
        }

        private void SetSummary(DataTable dt)
        {

        }

        /// <summary>
        /// Registers the three summary columns by name and, unlike the detail provider, does not
        /// call the base implementation.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("bytotal");
            items.Add("ljtotal");
            items.Add("kztotal");
        }

        /// <summary>
        /// Copies every filter field from the argument. OperatorId is not copied and keeps the
        /// value set at construction.
        /// </summary>
        public override void SetQueryParams(QueryIncExpLineBasePageParam argument)
        {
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
            queryParams.usercode = argument.usercode;
            queryParams.fullname = argument.fullname;
        }
    }
}
