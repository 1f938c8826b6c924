/*
 * Fetches rows for one node of the account tree, chosen by Parid, from the
 * Web_QueryArApAuditAccountTree stored procedure and adjusts the credit columns before the rows
 * reach the page. Query builds the procedure arguments from the held page parameters.
 * SetQueryParams overwrites those parameters on each new search, so the next Query call sends the
 * new filters. Query hands the raw table to GetDatatable, which edits passtotal and credit in
 * place. AddSummaryItems names the columns to be totalled.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Tree
{
    [Serializable]
    public class ArApAuditAccountTreeDataProvider : MemoryDataProviderBase<ArApAuditAccountTreePageParam>
    {
        public ArApAuditAccountTreeDataProvider(ArApAuditAccountTreePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters parm = new SqlDbParameters();
            // The operator comes from the session-set default because SetQueryParams never copies
            // it. AreaIDs and EIDs are copied on re-query.
            parm.Add("@OperatorId", this.queryParams.OperatorId); 
            // The dates are passed as the strings the page sent, without parsing, so their format
            // must be one the procedure accepts.
            parm.Add("@StartDate", this.queryParams.StartDate);
            parm.Add("@EndDate", this.queryParams.EndDate);
            // On the first query the parameters come from the constructor, and SID may still be
            // null because only SetQueryParams normalizes it, so it is turned into an empty string
            // here as well.
            parm.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            parm.Add("@BID", this.queryParams.BID);
            // A null or empty filter is sent as an empty string.
            parm.Add("@AreaIDs", queryParams.AreaIDs.IsNullOrEmpty() ? "" : queryParams.AreaIDs);
            parm.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parm.Add("@QueryInvoice", queryParams.QueryInvoice);
            parm.Add("@CID",queryParams.CID);
            parm.Add("@Parid", queryParams.Parid);
            using (var db = DbContextFactory.Create())
            {
                // GetDatatable reads passtotal, credit and qmtotal by name, so the procedure's
                // result must contain all three columns or the row indexer throws.
                DataTable customerData = db.QueryDataTable(
                            "Web_QueryArApAuditAccountTree", parm,
                            null,
                            null,
                            CommandType.StoredProcedure);
                return GetDatatable(customerData);
            }
        }
        /// <summary>
        /// Each copied field is overwritten even when the new value is null or 0, so a search that
        /// leaves a filter blank clears the earlier filter instead of keeping it.
        /// </summary>
        public override void SetQueryParams(ArApAuditAccountTreePageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.SID = argument.SID.AsEmptyIfNull();
            this.queryParams.BID = argument.BID;
            this.queryParams.AreaIDs = argument.AreaIDs;
            this.queryParams.EIDs = argument.EIDs;
            this.queryParams.QueryInvoice = argument.QueryInvoice;
            this.queryParams.CID = argument.CID;
            this.queryParams.Parid = argument.Parid;
        }

        /// <summary>
        /// Every balance column is summed, in both the plain set and the set prefixed with n.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qcartotal");
            items.Add("artotal");
            items.Add("arintotal");
            items.Add("qmartotal");
            items.Add("artotaladd");
            items.Add("artotalreduce");

            items.Add("qcaptotal");
            items.Add("aptotal");
            items.Add("apouttotal");
            items.Add("qmaptotal");
            items.Add("aptotaladd");
            items.Add("aptotalreduce");

            items.Add("qcpreartotal");
            items.Add("preartotal");
            items.Add("qmpreartotal");
            items.Add("preartotaladd");
            items.Add("preartotalreduce");

            items.Add("qcpreaptotal");
            items.Add("preaptotal");
            items.Add("qmpreaptotal");
            items.Add("preaptotaladd");
            items.Add("preaptotalreduce");

            items.Add("wlqctotal");
            items.Add("wltotal");
            items.Add("wlintotal");
            items.Add("wlouttotal");
            items.Add("wlqmtotal");
            items.Add("wltotaladd");
            items.Add("wltotalreduce");

            items.Add("sartotal");
            items.Add("saptotal");
            items.Add("spreartotal");
            items.Add("spreaptotal");

            // Because Query returns the table that GetDatatable edited, passtotal is totalled over
            // values where cleared rows are null and negative values are 0.
            items.Add("qmtotal");
            items.Add("passtotal");

            // The n-prefixed set mirrors the plain set column for column, except that it has no
            // npasstotal.
            items.Add("nqcartotal");
            items.Add("nartotal");
            items.Add("narintotal");
            items.Add("nqmartotal");
            items.Add("nartotaladd");
            items.Add("nartotalreduce");

            items.Add("nqcaptotal");
            items.Add("naptotal");
            items.Add("napouttotal");
            items.Add("nqmaptotal");
            items.Add("naptotaladd");
            items.Add("naptotalreduce");

            items.Add("nqcpreartotal");
            items.Add("npreartotal");
            items.Add("nqmpreartotal");
            items.Add("npreartotaladd");
            items.Add("npreartotalreduce");

            items.Add("nqcpreaptotal");
            items.Add("npreaptotal");
            items.Add("nqmpreaptotal");
            items.Add("npreaptotaladd");
            items.Add("npreaptotalreduce");

            items.Add("nwlqctotal");
            items.Add("nwltotal");
            items.Add("nwlintotal");
            items.Add("nwlouttotal");
            items.Add("nwlqmtotal");
            items.Add("nwltotaladd");
            items.Add("nwltotalreduce");

            items.Add("nsartotal");
            items.Add("nsaptotal");
            items.Add("nspreartotal");
            items.Add("nspreaptotal");

            items.Add("nqmtotal");
        }

        /// <summary>
        /// The credit columns are adjusted per row. If passtotal or credit is null, both are
        /// cleared and the row is skipped. A credit of -1 also clears both. A negative passtotal
        /// becomes 0, for example -300 becomes 0.
        /// </summary>
        public DataTable GetDatatable(DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // DBNull.Value is one shared instance, so the == reference test on the boxed cell
                // detects a database null.
                if (dt.Rows[i]["passtotal"]==DBNull.Value || dt.Rows[i]["credit"]==DBNull.Value)
                {
                    dt.Rows[i]["credit"] = DBNull.Value;
                    dt.Rows[i]["passtotal"] = DBNull.Value;
                    // Skipping here keeps Convert.ToInt64 below from receiving DBNull, which it
                    // cannot convert and would throw on.
                    continue;
                }
                // Both values go through Convert.ToInt64, so a non-integral value is rounded.
                var passtotev = Convert.ToInt64(dt.Rows[i]["passtotal"]);
                var qmtv = Convert.ToInt64(dt.Rows[i]["qmtotal"]);
                // The comparison happens after rounding, so a credit of -1.4 or -0.6 also converts
                // to -1 and clears both columns.
                if ((Convert.ToInt64(dt.Rows[i]["credit"]) == -1))
                {
                    dt.Rows[i]["credit"] = DBNull.Value;
                    dt.Rows[i]["passtotal"] = DBNull.Value;
                }
                // This test uses the value read earlier, so it can set 0 on a row whose credit was
                // -1 and which was just cleared.
                if (passtotev<0)
                {
                    dt.Rows[i]["passtotal"] = 0;
                }
            }
            // The same DataTable instance is returned after being edited in place, and an empty
            // table passes through unchanged.
            return dt;
        }
    }
}
