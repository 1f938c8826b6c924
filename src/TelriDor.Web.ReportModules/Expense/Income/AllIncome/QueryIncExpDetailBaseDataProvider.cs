/*
 * Runs the query behind the detail report and adds a running total. Query builds stored procedure
 * parameters from queryParams and calls Web_IncExpDetailQuery, or Web_IncExpDetailQuery_Etype when
 * FromPage is "E". It then passes the table to FormatData, which appends a cumulative jetotal
 * column. SetQueryParams copies only the date range, so later refreshes keep the original type,
 * ids and stypeid. stypeid is expected to already hold a typeid, as set by the page controller.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    [Serializable]
    public class QueryIncExpDetailBaseDataProvider : ReportMemoryDataSource<QueryIncExpDetailBasePageParam>
    {
        public QueryIncExpDetailBaseDataProvider(QueryIncExpDetailBasePageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // QueryType is 0 for "income" and 1 for anything else.
                param.Add("@QueryType", this.queryParams.type.ToString() == "income" ? 0 : 1);
                param.Add("@ATypeID", this.queryParams.atypeid);
                param.Add("@BillDateBegin", this.queryParams.startdate);
                param.Add("@BillDateEnd", this.queryParams.enddate);
                param.Add("@BTypeID", this.queryParams.btypeid);
                param.Add("@ETypeID", this.queryParams.etypeid);
                param.Add("@StypeID", this.queryParams.stypeid);
                // The operator comes from the current session, not from queryParams.OperatorId.
                param.Add("@OperatorID", SessionManager.EID);

                try
                {
                    var procName = "Web_IncExpDetailQuery";
                    // FromPage defaults to "I", and only the exact value "E" switches the
                    // procedure.
                    if (this.queryParams.FromPage == "E")
                    {
                        procName = "Web_IncExpDetailQuery_Etype";
                    }
                    DataTable dt = db.QueryDataTable(procName, param);
                    return FormatData(dt);
                }
                catch (Exception e)
                {
                    // Any failure, including one inside FormatData, is rethrown as a plain
                    // Exception whose message contains the original exception's text. The original
                    // is not attached as the inner exception.
                    throw new Exception("数据查询错误！" + e);
                }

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
        /// Registers "total" before the base summary items are added.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("total");
            base.AddSummaryItems(items, true, false, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Only the date range is refreshed from the argument. Type, dbname, the id filters and
        /// FromPage keep their values from construction.
        /// </summary>
        public override void SetQueryParams(QueryIncExpDetailBasePageParam argument)
        {
            this.queryParams.startdate = argument.startdate;
            this.queryParams.enddate = argument.enddate;
        }

        /// <summary>
        /// Adds jetotal if it is missing and fills it with a running sum of total in row order. For
        /// example, totals 100, -30 and 50 give jetotal 100, 70 and 120. A DBNull total makes
        /// Convert.ToDecimal throw InvalidCastException.
        /// </summary>
        private DataTable FormatData(DataTable table)
        {
            decimal jeTotal = 0;
            


            if (!table.Columns.Contains("jetotal"))
                table.Columns.Add("jetotal", typeof(decimal));

            foreach (DataRow row in table.Rows)
            {
                jeTotal += Convert.ToDecimal(row["total"]);
                row["jetotal"] = jeTotal;
            }


            return table;
        }

        /// <summary>
        /// Builds the same title as the page controller: the dimension label, then the income or
        /// expense label, then the detail-report suffix.
        /// </summary>
        public override string reportName()
        {
            string title = "";
            string type = this.queryParams.type.ToString();
            title = type == "income" ? "收入" : "费用";
           
            string atypeTitle = "";
            switch (this.queryParams.dbname)
            {
                case "department": { atypeTitle = "部门"; } break;
                case "btype": { atypeTitle = "单位"; } break;
                case "areatype": { atypeTitle = "地区"; } break;
                case "employee": { atypeTitle = "职员"; } break;
            }
            atypeTitle = atypeTitle + title + "明细报表";
            return atypeTitle;
        }
    }
}
