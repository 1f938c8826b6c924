/*
 * Queries audit account detail rows through Web_QueryArApAuditAccountDetail, then rewrites their
 * qmtotal column into a running balance per bid. SetQueryParams stores the caller's parameter
 * object itself, and Query sends its fields to the procedure, including its own OperatorId. A
 * result with no rows comes back as a new empty table. Otherwise GetDataTableTB walks the rows in
 * order and returns the same table, changed in place.
 */
using System; 
using System.Data;
using System.Web;
using System.Web.SessionState;

using TelriDor; 
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;

using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Detail
{
    [Serializable]
    public class ArApAuditAccountDetailDataProvider : MemoryDataProviderBase<ArApAuditAccountDetailPageParam>
    {
        /// <summary>
        /// The base gets false as its third argument, where the receivable providers pass true.
        /// </summary>
        public ArApAuditAccountDetailDataProvider(ArApAuditAccountDetailPageParam queryParams):base(ConnectionUtils.GetSessionConnectionString,queryParams,false)
        {
        }

        protected override DataTable Query()
        { 
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", queryParams.OperatorId); 
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());
            param.Add("@BID", queryParams.BID.AsEmptyIfNull());
            param.Add("@CID", queryParams.CID);
            param.Add("@IsDetail", queryParams.IsDetail);
            param.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            param.Add("@WhichDetail", queryParams.WhichDetail.AsEmptyIfNull());
            param.Add("@IsShowAll", queryParams.IsShowAll);
            param.Add("@QueryInvoice", queryParams.QueryInvoice);
            param.Add("@IsAccountDate", queryParams.IsAccountDate);
            param.Add("@RedWord", queryParams.RedWord);

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var dt = dbContext.QueryDataTable("Web_QueryArApAuditAccountDetail", param, commandType: CommandType.StoredProcedure);
                // Returning early also keeps GetDataTableTB from reading Rows[0] of an empty
                // table.
                if (dt.Rows.Count == 0)
                    return new DataTable();
                return GetDataTableTB(dt);
            }
        }

        public override void SetQueryParams(ArApAuditAccountDetailPageParam argument)
        {
            // The reference is kept, not copied, so later changes to argument show up in the next
            // Query.
            queryParams = argument;
        }

        public DataTable GetDataTableTB(DataTable dt)
        {
            string bid = dt.Rows[0]["bid"].ToString();
            double qmtotal = Convert.ToDouble(dt.Rows[0]["qmtotal"]);
            double aptotal_before = 0;
            for (int j = 1; j < dt.Rows.Count; j++)
            {
                if (bid.Equals(dt.Rows[j]["bid"].ToString()))
                {
                    // A -10 row takes the running balance unless the row above it is a -1 row;
                    // either way, the balance then resets to 0.
                    if (dt.Rows[j]["billtype"].ToString() == "-10")
                    {
                        if (dt.Rows[j - 1]["billtype"].ToString() != "-1")
                        {
                            dt.Rows[j]["qmtotal"] = qmtotal;
                        }
                        qmtotal = 0;
                    }
                    else if (dt.Rows[j]["billtype"].ToString() == "-1")
                    {
                        // A -1 row starts a fresh balance from its own amounts, without adding the
                        // carried one.
                        aptotal_before = Convert.ToDouble(dt.Rows[j]["artotal"]) - Convert.ToDouble(dt.Rows[j]["aptotal"])
                                       - Convert.ToDouble(dt.Rows[j]["preartotal"]) + Convert.ToDouble(dt.Rows[j]["preaptotal"]);

                        dt.Rows[j]["qmtotal"] = aptotal_before;
                        qmtotal = aptotal_before;
                    }
                    else if (("P".Equals(Convert.ToString(queryParams.WhichDetail)) || "A".Equals(Convert.ToString(queryParams.WhichDetail))) && string.IsNullOrEmpty(dt.Rows[j]["billcode"].ToString()))     
                    {
                        continue;   //单据明细
                    }
                    else       
                    {
                        aptotal_before = Convert.ToDouble(dt.Rows[j]["artotal"]) - Convert.ToDouble(dt.Rows[j]["aptotal"])
                                       - Convert.ToDouble(dt.Rows[j]["preartotal"]) + Convert.ToDouble(dt.Rows[j]["preaptotal"])
                                       + qmtotal;

                        dt.Rows[j]["qmtotal"] = aptotal_before;
                        qmtotal = aptotal_before;
                    }
                    
                }
                else
                {
                    // A new bid restarts the balance from that row's stored qmtotal.
                    bid = dt.Rows[j]["bid"].ToString();
                    qmtotal = Convert.ToDouble(dt.Rows[j]["qmtotal"]);
                }
            }
            return dt;
        }
    }


}
