/*
 * Writes recalculated costs back to the database. Each BillDetailEntity becomes one row of an
 * eight-column DataTable, and the table is sent to GP_Costing_FillCostPrice on a new CostingRerun
 * module connection for the current tenant. Exceptions and negative return codes both reach the
 * caller, so a failed write stops whatever called FillBillCost.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Costing
{
    public class FillInfo
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }

        public FillInfo(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            this.Logger = TelriDor.NullLogger.Instance;
        }

        /// <summary>
        /// 把成本重算后成本信息计入数据库
        /// </summary>
        public void FillBillCost(IDbContext conn, List<BillDetailEntity> BillInfo, int sid)
        {
            int intReturn = 0;
            string strMsg = string.Empty;

            // The column order here is the column order of the table sent as @AllCalculatedBill.
            string[] columns = { "BillType", "BillNumberID", "ID", "InOrOut", "Qty", "CostPrice", "CostTotal", "AllotStock" };

            DataTable dtBill = new DataTable();
            foreach (string column in columns)
            {
                // DataColumnCollection.Add(string) creates columns of type string, so each value
                // below is stored as text. For example, a Qty of 1.5 becomes "1.5".
                dtBill.Columns.Add(column);
            }

            // An empty BillInfo still sends a table with the columns and no rows.
            foreach (BillDetailEntity billInfo in BillInfo)
            {
                DataRow drBill = dtBill.NewRow();
                drBill["BillType"] = billInfo.BillType;
                drBill["BillNumberID"] = billInfo.BillNumberID;
                drBill["ID"] = billInfo.ID;
                // The boolean is stored as 1 or 0, so true is sent as "1".
                drBill["InOrOut"] = billInfo.InOrOut ? 1 : 0;
                drBill["Qty"] = billInfo.Qty;
                drBill["CostPrice"] = billInfo.CostPrice;
                drBill["CostTotal"] = billInfo.CostTotal;
                drBill["AllotStock"] = billInfo.AllotStock;
                dtBill.Rows.Add(drBill);
            }

            try
            {
                // The conn parameter is replaced by a new connection that is disposed after the
                // call, and the caller's context is left untouched.
                using (conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.CostingRerun))
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@intSID", sid);
                    dbParameters.Add("@AllCalculatedBill", dtBill);
                    dbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    conn.Execute("GP_Costing_FillCostPrice", dbParameters, conn.Transaction, null, CommandType.StoredProcedure);
                    intReturn = dbParameters.Get<int>("@intReturn");
                    strMsg = dbParameters.Get<string>("@strMsg");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and passed on to the caller.
                LoggerExtension.Error(Logger, ex.ToString());
                throw;
            }
            // A negative @intReturn means the procedure refused the update. @strMsg is
            // logged and raised to the caller.
            if (intReturn < 0)
            {
                LoggerExtension.Error(Logger, strMsg.ToString());
                throw new InvalidOperationException(strMsg);
            }
        }
    }
}
