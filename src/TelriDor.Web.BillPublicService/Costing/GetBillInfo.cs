/*
 * Reads the data a costing pass starts from through two stored procedures on the caller's context
 * and transaction. GetComputeHistory calls GP_Costing_GetIniData for an account set and product
 * list and casts the result to ComputeHistoryEntity; on any failure, including a failed cast, it
 * logs and returns null. GetComputeBillInfo calls GP_Costing_GetBillInOutList for a date range and
 * maps the rows to BillDetailEntity, logging and rethrowing on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Costing
{
    public class GetBillInfo
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private ILogger Logger { get; set; }

        public GetBillInfo(IIocManager iocManager, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            this.Logger = TelriDor.NullLogger.Instance;
        }

        /// <summary>
        /// 获取成本计算历史
        /// </summary>
        public ComputeHistoryEntity GetComputeHistory(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int CostingMethod)
        {
            ComputeHistoryEntity hisInfo = null;
            try
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@intSID", sid);
                // The product list is converted to a DataTable so it can be sent as a table-valued
                // parameter.
                dbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                // The cast sits inside the try, so if Select returns something that is not a
                // ComputeHistoryEntity, the resulting exception is caught and logged, and the
                // method returns null.
                hisInfo = (ComputeHistoryEntity)conn.Select("GP_Costing_GetIniData", dbParameters, conn.Transaction, 3600000, CommandType.StoredProcedure, true);
            }
            catch (Exception ex)
            {
                LoggerExtension.Error(Logger, ex.ToString());
            }
            return hisInfo;
        }

        /// <summary>
        /// 获取需计算成本的单据出入库明细
        /// </summary>
        public List<BillDetailEntity> GetComputeBillInfo(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int costingMethod, string beginDate, string endDate)
        {
            // Starts as an empty list; a failure is logged and rethrown to the caller.
            List<BillDetailEntity> billInfos = new List<BillDetailEntity>();
            try
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@intSID", sid);
                dbParameters.Add("@intCosting", 0);
                dbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                // The begin and end dates are passed as strings, and the procedure receives them
                // in whatever format the caller used.
                dbParameters.Add("@datBeginDate", beginDate);
                dbParameters.Add("@datEndDate", endDate);
                dbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Query runs in the caller's transaction, and ToList materializes the rows before
                // the method returns.
                billInfos = conn.Query<BillDetailEntity>("GP_Costing_GetBillInOutList", dbParameters, conn.Transaction, false, 3600000, CommandType.StoredProcedure).ToList();
            }
            catch (Exception ex)
            {
                LoggerExtension.Error(Logger, ex.ToString());
                throw;
            }
            return billInfos;
        }
    }
}
