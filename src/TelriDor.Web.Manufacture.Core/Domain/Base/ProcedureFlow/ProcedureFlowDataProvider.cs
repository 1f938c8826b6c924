/*
 * Supplies one page of procedure-flow list rows, filtered by ProcedureFlowParams. It gets them
 * from the stored procedure Web_QueryProcedureFlow, which is expected to return two result sets:
 * the rows, and a total count that sets the item count for paging. The connection string comes
 * from the session when the base class is built. Query parameters are replaced through
 * SetQueryParams.
 */
using System;
using System.IO;
using System.Data;

using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow{
    [Serializable()]
    public class ProcedureFlowDataProvider : ReportSpDataSource<ProcedureFlowParams>
    {
        /// <summary>
        /// Passes the session connection string provider and firstSkipQuery straight to the base
        /// class.
        /// </summary>
        public ProcedureFlowDataProvider(ProcedureFlowParams param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {
        }

        public override void SetQueryParams(ProcedureFlowParams argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// Turns the row offset into a page number. With first = 40 and count = 20, ceil(41 / 20)
        /// gives 3; with first = 0, the result is 1. A count of 0 leaves the page at 1 and avoids a
        /// division by zero.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            decimal page = decimal.One;
            if (count != 0)
            {
                page = Math.Ceiling(((decimal)first + decimal.One) / count);
            }
            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@usercode", queryParams.usercode);
            sdp.Add("@fullname", queryParams.fullname);
            sdp.Add("@ptypeids", queryParams.ptypeids);
            sdp.Add("@maker", queryParams.maker);
            sdp.Add("@comment", queryParams.comment);
            sdp.Add("@ifaudit", queryParams.ifaudit);
            sdp.Add("@proceduretype", queryParams.proceduretype);
            sdp.Add("@Deleted", queryParams.Deleted);
            sdp.Add("@sort", queryParams.OrderBy);
            sdp.Add("@operatorid", SessionManager.EID);
            // This parameter is named @first but carries the page number computed above, not the
            // row offset.
            sdp.Add("@first", page);
            sdp.Add("@count", count);
            DataTable[] dataTables;
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Runs with a 120-second command timeout, and the context is disposed before the
                // results are read.
                dataTables = context.ExecuteProcedureEx("Web_QueryProcedureFlow", sdp, null, 120, CommandType.StoredProcedure, true);
            }
            // Any shape other than two result sets returns null, and the item count is left
            // unchanged.
            if (dataTables.Length != 2)
                return null;
            // The total comes from the "num" column in the first row of the second result set.
            SetItemCount(Convert.ToInt32(dataTables[1].Rows[0]["num"]));
            return dataTables[0];
        }

        public override string reportName()
        {
            return "";
        }
    }
}
