/*
 * Sends recalculated bill lines to GP_Costing_Serial_LastBuyPrice on a new CostingRerun module
 * connection for the current tenant, and reads back a status code and message. Unlike the other
 * procedure wrappers here, an exception is only logged: the method then returns with intReturn
 * still 0, so the negative-code check below does not fire.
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
    public class DealSerial
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }

        public DealSerial(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            this.Logger = TelriDor.NullLogger.Instance;
        }

        /// <summary>
        /// 序列号最后采购价
        /// </summary>
        public void FillSerialLastBuyPrice(IDbContext conn, List<BillDetailEntity> BillInfo, int sid)
        {
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                // The conn parameter is overwritten and the new connection is disposed at the end
                // of the block; the caller's context is neither used nor closed.
                using (conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.CostingRerun))
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@intSID", sid);
                    dbParameters.Add("@AllCalculatedBill", BillInfo);
                    dbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    conn.Execute("GP_Costing_Serial_LastBuyPrice", dbParameters, conn.Transaction, null, CommandType.StoredProcedure);
                    intReturn = dbParameters.Get<int>("@intReturn");
                    strMsg = dbParameters.Get<string>("@strMsg");
                }
            }
            catch (Exception ex)
            {
                LoggerExtension.Error(Logger, ex.ToString());
            }
            // The procedure reports failure through a negative @intReturn. This is logged but not
            // raised.
            if (intReturn < 0)
            {
                LoggerExtension.Error(Logger, strMsg.ToString());
            }
        }
    }
}
