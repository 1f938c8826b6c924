/*
 * Loads the opening-balance bill list that the base provider holds in memory. Query sends the
 * current filters and the session operator to the Web_QueryIniBillReports procedure.
 * AddSummaryItems chooses the total columns and masks the money totals when the operator lacks the
 * price permission that matches the chosen bill types, using IsContain for the comma-list
 * matching.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.IniReports.IniBillReports
{
    [Serializable]
    public class IniBillQueryReportDataProvider : MemoryDataProviderBase<IniBillQueryReportPageParam>
    {
        /// <summary>
        /// Uses the session connection string and keeps the given parameter object; the true flag
        /// goes to the base class unchanged.
        /// </summary>
        public IniBillQueryReportDataProvider(IniBillQueryReportPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            // The operator is read from the session at query time, not from the OperatorId stored
            // on the parameters.
            int OperatorId = SessionManager.EID;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", OperatorId);
            // Null text filters are sent as empty strings, while the dates and ids are passed
            // through unchanged.
            param.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@SId", queryParams.STypeId);
            param.Add("@DealBID", queryParams.DealBTypeId);
            param.Add("@BID", queryParams.BTypeId);
            param.Add("@EID", queryParams.ETypeId);
            param.Add("@DID", queryParams.DTypeId);
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            DataTable dt;
            using (IDbContext context = this.DbContextFactory.Create())
            {
                dt = context.QueryDataTable("Web_QueryIniBillReports", param, null, null, CommandType.StoredProcedure);
            }
            return dt;

        }

        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("totalqty");
            // A null BillType becomes empty, which matches neither group, so nothing is masked.
            // The value -1 expands to every code in both groups, so a missing permission on either
            // side masks the totals.
            string billtype = queryParams.BillType.AsEmptyIfNull();
            if (billtype == "-1")
            {
                billtype = "34,6,161,11,45,160,305,215";
            }
            // Operator EID 2 skips the permission check and always sees real totals.
            if (SessionManager.EID != 2)
            {
                // The first code group is checked against the cost-price permission and the second
                // against the sale-price permission. A hit on either masks both money totals with
                // **** and returns early.
                if ((!Config.LimitSetting.LIMIT_CHECKCOSTPRICE && IsContain("34,6,161", billtype)) ||
                    (!Config.LimitSetting.LIMIT_CHECKSALEPRICE && IsContain("11,45,160,305,215", billtype)))
                {
                    items.Add("ntotalmoney", "****");
                    items.Add("totalmoney", "****");
                    return;
                }
            }
            items.Add("ntotalmoney");
            items.Add("totalmoney");
        }

        /// <summary>
        /// Splits target on commas and returns true at the first token that appears as a whole
        /// entry in the source list. For example, IsContain("34,6,161", "6,11") is true through 6,
        /// while a target of "1" is false because whole tokens are compared, not substrings.
        /// </summary>
        public bool IsContain(string source, string target)
        {
            string[] values = target.Split(new char[] { ',' });
            foreach (string v in values)
            {
                if (source.Split(new char[] { ',' }).Contains(v))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the parameter object outright, so every filter comes from the submitted
        /// argument.
        /// </summary>
        public override void SetQueryParams(IniBillQueryReportPageParam argument)
        {
            this.queryParams = argument;
        }
    }
}
