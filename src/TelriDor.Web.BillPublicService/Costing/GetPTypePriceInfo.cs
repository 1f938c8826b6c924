/*
 * Fetches reference sale prices for products. GetPTypePrice builds a SID/PID/KID DataTable from
 * the given entities and sends it to GP_Costing_GetPTypePrice on the caller's context without a
 * transaction. The returned rows are mapped to new PTypePriceEntity objects. Exceptions are not
 * caught here.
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
    public class GetPTypePriceInfo
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private ILogger Logger { get; set; }
        public GetPTypePriceInfo(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;

            this.Logger = TelriDor.NullLogger.Instance;
        }
        /// <summary>
        /// 获取新产品核算价格的参照售价
        /// </summary>
        /// <returns></returns>
        public List<PTypePriceEntity> GetPTypePrice(IDbContext conn, List<PTypePriceEntity> ptypepriceInfos)
        {

            string[] columns = { "SID", "PID", "KID" };

            DataTable dtType = new DataTable();
            foreach (string column in columns)
            {
                dtType.Columns.Add(column);
            }

            foreach (PTypePriceEntity ptypepriceInfo in ptypepriceInfos)
            {
                DataRow drBill = dtType.NewRow();
                drBill["SID"] = ptypepriceInfo.SID;
                drBill["PID"] = ptypepriceInfo.PID;
                // KID is always sent as 0, so a product is looked up by SID and PID only, whatever
                // KID the entity has.
                drBill["KID"] = 0;
                dtType.Rows.Add(drBill);
            }

            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@ptypedto", dtType);

            // ToList materializes the result, and an empty input table gives whatever the
            // procedure returns for no keys.
            List<PTypePriceEntity> outinfos = conn.Query<PTypePriceEntity>("GP_Costing_GetPTypePrice", dbParameters, null, false, null, CommandType.StoredProcedure).ToList();

            return outinfos;
        }
    }
}
