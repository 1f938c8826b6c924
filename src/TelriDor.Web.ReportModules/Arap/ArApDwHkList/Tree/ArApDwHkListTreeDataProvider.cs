/*
 * Loads and post-processes the rows for the tree report. Query maps queryParams to
 * stored-procedure parameters and runs Web_QueryMoneyBTypeList. It then passes the table through
 * Gettable, which blanks negative arlimit values, before returning it. SetQueryParams copies every
 * filter field from a new page argument except OperatorID, turning null strings into empty ones.
 * AddSummaryItems names the columns to be totalled.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Tree
{
    [Serializable]
    public class ArApDwHkListTreeDataProvider : MemoryDataProviderBase<ArApDwHkListTreePageParam>
    {
        /// <summary>
        /// The third base argument is true here, while the other providers in these files pass
        /// false.
        /// </summary>
        public ArApDwHkListTreeDataProvider(ArApDwHkListTreePageParam argument) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@OperatorID", queryParams.OperatorID);//当前操作员ID
            // When BillTypes is "-1" or null, a default list of fifteen codes is sent. Otherwise
            // the value is sent as given, so an empty string stays empty and "4,11" is sent as
            // "4,11".
            sqlDbParameters.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull() == "-1" || queryParams.BillTypes == null ? "305,215,11,45,160,116,115,189,4,450,36,93,159,181,312" : queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@CID", queryParams.CID);//币种ID
            sqlDbParameters.Add("@StartDate", queryParams.StartDate);//业务开始日期
            sqlDbParameters.Add("@EndDate", queryParams.EndDate);//业务结束日期

            // Null is turned into an empty string here. StartDate and EndDate above are sent
            // without this step, but SetQueryParams already makes them non-null.
            sqlDbParameters.Add("@CStartDate", queryParams.CStartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@CEndDate", queryParams.CEndDate.AsEmptyIfNull());

            sqlDbParameters.Add("@BID", queryParams.BID);
            sqlDbParameters.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            sqlDbParameters.Add("@ParID", queryParams.ParID.AsEmptyIfNull());
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Gettable is applied before the table leaves the using block, so callers only
                // ever see the adjusted rows.
                DataTable dt = dbContext.QueryDataTable("Web_QueryMoneyBTypeList", sqlDbParameters, null, 120, CommandType.StoredProcedure);
                return Gettable(dt);
            }
        }

        /// <summary>
        /// Changes the table in place and returns the same instance. For each row whose arlimit is
        /// not DBNull, the value is converted through its string form to decimal. A negative result
        /// is replaced with DBNull, so -1 becomes empty while 0 and 500 are kept. Text that
        /// Convert.ToDecimal cannot parse throws a FormatException.
        /// </summary>
        public DataTable Gettable(DataTable t)
        {
            for (int i = 0; i < t.Rows.Count; i++)
            {
                if (t.Rows[i]["arlimit"] != System.DBNull.Value && Convert.ToDecimal(t.Rows[i]["arlimit"].ToString()) < 0)
                {
                    t.Rows[i]["arlimit"] = System.DBNull.Value;
                }
            }
            return t;
        }
        /// <summary>
        /// OperatorID is not copied, so queryParams keeps whatever operator value it already holds.
        /// </summary>
        public override void SetQueryParams(ArApDwHkListTreePageParam argument)
        {
            queryParams.BillTypes = argument.BillTypes.AsEmptyIfNull();
            queryParams.CID = argument.CID;
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.CStartDate = argument.CStartDate.AsEmptyIfNull();
            queryParams.CEndDate = argument.CEndDate.AsEmptyIfNull();

            queryParams.BID = argument.BID;
            queryParams.SIDS = argument.SIDS.AsEmptyIfNull();
            queryParams.EIDS = argument.EIDS.AsEmptyIfNull();
            queryParams.ParID = argument.ParID.AsEmptyIfNull();
        }
        /// <summary>
        /// Lists the columns to total: each amount column is paired with an n-prefixed counterpart,
        /// except arlimit. This provider adds its own items only and does not call the base
        /// AddSummaryItems.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("xs");
            items.Add("inxs");
            items.Add("backxs");
            items.Add("othertotal");
            items.Add("hk");
            items.Add("preferencemoney");
            items.Add("adar");
            items.Add("ar");
            items.Add("arp");
            items.Add("arlimit");
            items.Add("lastar");
            items.Add("nxs");
            items.Add("ninxs");
            items.Add("nbackxs");
            items.Add("nothertotal");
            items.Add("nhk");
            items.Add("npreferencemoney");
            items.Add("nadar");
            items.Add("nar");
            items.Add("narp");
            items.Add("nlastar");
            items.Add("ninvoicemoney");
            items.Add("invoicemoney");
        }
    }
}
