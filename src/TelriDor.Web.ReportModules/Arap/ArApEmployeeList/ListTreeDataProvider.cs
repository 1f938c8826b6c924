/*
 * In-memory data source for the employee summary list. Query sends the filters to
 * Web_QueryEmployeeWldzList, sets a default unit id when none is given, and adds copies of the two
 * balance columns. SetQueryParams copies fields onto the existing parameters. AddSummaryItems
 * chooses the summed columns by currency setting.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using TelriDor;


namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    [Serializable]
    public class ListTreeDataProvider : MemoryDataProviderBase<ListTreePageParam>
    {
        /// <summary>
        /// The third base argument is true here, where the detail provider passes false.
        /// </summary>
        public ListTreeDataProvider(ListTreePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            // A null BId is replaced with "00000" on the stored parameters themselves, so later
            // queries also see that value.
            if (queryParams.BId == null)
            {
                queryParams.BId = "00000";
            }
            param.Add("@bid", queryParams.BId.AsEmptyIfNull());
            // Cid is passed as it is, while the other string filters go through AsEmptyIfNull.
            param.Add("@cid", queryParams.Cid);
            param.Add("@ETypeId", queryParams.Eid.AsEmptyIfNull());
            param.Add("@EtypeFlag", queryParams.EtypeFlag);
            param.Add("@nType", queryParams.NType);
            param.Add("@Bhys", queryParams.Bhys);
            param.Add("@rise", queryParams.rise);
            param.Add("@line", queryParams.line);
            DataTable dt = new DataTable();
            using (IDbContext context = base.DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Web_QueryEmployeeWldzList", param, null, null, CommandType.StoredProcedure);
                // nysye1 and ysye1 copy nysye and ysye row by row, giving second names for the
                // same balances, which are also summed.
                dt.Columns.Add("nysye1", typeof(decimal));
                dt.Columns.Add("ysye1", typeof(decimal));
                for (int i=0;i<dt.Rows.Count;i++)
                {
                    dt.Rows[i]["nysye1"] = dt.Rows[i]["nysye"];
                    dt.Rows[i]["ysye1"] = dt.Rows[i]["ysye"];
                } 
                // Returning inside the using block still disposes the context after the table is
                // taken.
                return dt;
            }
        }
        /// <summary>
        /// Fields are copied one by one into the existing object, so any field not listed keeps its
        /// earlier value.
        /// </summary>
        public override void SetQueryParams(ListTreePageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.NType = argument.NType;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
            this.queryParams.rise = argument.rise;
            this.queryParams.line = argument.line;
            this.queryParams.Bhys = argument.Bhys;
            this.queryParams.EtypeFlag = argument.EtypeFlag;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Foreign currency sums the unprefixed columns, otherwise the n-prefixed ones, five
            // each.
            if (UserConfigSetting.IsForeignCurrency)
            {
                items.Add("araptotal00");
                items.Add("araptotal1");
                items.Add("araptotal2");
                items.Add("ysye");
                items.Add("ysye1");
            }
            else
            {
                items.Add("naraptotal00");
                items.Add("naraptotal1");
                items.Add("naraptotal2");
                items.Add("nysye");
                items.Add("nysye1");
            }
        }
    }
}
