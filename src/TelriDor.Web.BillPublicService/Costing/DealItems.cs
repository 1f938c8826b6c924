/*
 * Sends a list of recalculated bill lines to the GP_Costing_ListTable stored procedure and reads
 * back a status code and message. The conn argument is replaced by a new CostingRerun module
 * connection for the current tenant. That connection is disposed when its using block ends, so the
 * caller's context is not used for the call and is not disposed.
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
    public class DealItems
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }

        public DealItems(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            this.Logger = TelriDor.NullLogger.Instance;
        }

        /// <summary>
        /// 计算科目项目
        /// </summary>
        public void ComputeItems(IDbContext conn, List<BillDetailEntity> BillInfo, int sid)
        {
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                // Assigning to the parameter changes only this method's copy, so the caller's
                // variable still refers to its own context.
                using (conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.CostingRerun))
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@intSID", sid);
                    // The list is passed as it is, while FillBillCost builds a DataTable before
                    // sending.
                    dbParameters.Add("@AllCalculatedBill", BillInfo);
                    dbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    conn.Execute("GP_Costing_ListTable", dbParameters, conn.Transaction, null, CommandType.StoredProcedure);
                    // The output values are read inside the using block, after Execute and before
                    // the connection is disposed.
                    intReturn = dbParameters.Get<int>("@intReturn");
                    strMsg = dbParameters.Get<string>("@strMsg");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so callers can tell that the
                // call failed.
                LoggerExtension.Error(Logger, ex.ToString());
                throw;
            }
            // A negative return code is logged, and the method still returns normally.
            if (intReturn < 0)
            {
                LoggerExtension.Error(Logger, strMsg.ToString());
            }
        }
    }
}
