/*
 * Looks up stock movements for a set of product and warehouse keys over a date range.
 * GetInOutStock copies SID, PID and KID from each input entity into a string-typed DataTable and
 * sends it with the two dates to GP_Costing_GetInOutStock on the caller's context. The returned
 * rows are mapped to new InOutStockEntity objects. No transaction is passed and nothing is caught,
 * so database errors go straight to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using TelriDor.Web.Models;
using System.Data;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;

namespace TelriDor.Web.BillPublicService.Costing
{
    public class GetInOutStockInfo
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private ILogger Logger { get; set; }
        public GetInOutStockInfo(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;

            this.Logger = TelriDor.NullLogger.Instance;
        }
        /// <summary>
        /// 获取出入库信息
        /// </summary>
        /// <returns></returns>
        public List<InOutStockEntity> GetInOutStock(IDbContext conn, List<InOutStockEntity> inoutstockInfos, string beginDate, string endDate)
        {
            string[] columns = { "SID", "PID", "KID" };

            DataTable dtType = new DataTable();
            foreach (string column in columns)
            {
                // Columns added by name alone are of type string, so the ids are sent as text.
                dtType.Columns.Add(column);
            }

            // An empty input still sends an empty table, and a null input throws here.
            foreach (InOutStockEntity inoutstockInfo in inoutstockInfos)
            {
                DataRow drBill = dtType.NewRow();
                drBill["SID"] = inoutstockInfo.SID;
                drBill["PID"] = inoutstockInfo.PID;
                drBill["KID"] = inoutstockInfo.KID;
                dtType.Rows.Add(drBill);
            }


            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@datBeginDate", beginDate);
            dbParameters.Add("@datEndDate", endDate);
            dbParameters.Add("@ptypedto", dtType);

            // A null transaction argument means this query does not join conn's transaction.
            List<InOutStockEntity> outinfos = conn.Query<InOutStockEntity>("GP_Costing_GetInOutStock", dbParameters, null, false, null, CommandType.StoredProcedure).ToList();

            return outinfos;
        }
    }
}
