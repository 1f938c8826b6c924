/*
 * Supplies the received-goods lines of one allot bill as an in-memory data table. The page
 * parameters name the bill by ID and type, and SetQueryParams stores them. Query then runs the
 * Web_Query_AllotReceiveDetails stored procedure with those values and the session operator ID.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using SqlParameters = TelriDor.DbConnection.SqlDbParameters;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    /// <summary>
    /// 商品调拨-收货验收dataprovider
    /// </summary>
    [Serializable]
    public class AllotReceiveDetailsDataProvider : MemoryDataProviderBase<AllotReceiveDetailsPageParam>
    {
        /// <summary>
        /// Reads the session connection string; the parameters given here are the ones Query later
        /// sends to the procedure.
        /// </summary>
        public AllotReceiveDetailsDataProvider(AllotReceiveDetailsPageParam param) : base(ConnectionUtils.GetSessionConnectionString, param, false) { }

        public override void SetQueryParams(AllotReceiveDetailsPageParam argument)
        {
            // Replaces the stored parameters, so the next Query call uses the new bill ID and
            // type.
            this.queryParams = argument;
        }
        protected override DataTable Query()
        {
            // A fresh context is created for each query and disposed once the table has been
            // returned.
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParameters = new SqlParameters();
                sqlParameters.Add("@OperatorID", SessionManager.EID);
                sqlParameters.Add("@billnumberid", this.queryParams.BillNumberID);
                // BillType is sent as its underlying int, the same encoding ConfirmReceive uses
                // for @billtype.
                sqlParameters.Add("@billtype", (int)this.queryParams.BillType);
                return dbcontext.QueryDataTable("Web_Query_AllotReceiveDetails", sqlParameters, commandType: CommandType.StoredProcedure);
            }
        }
    }

    /// <summary>
    /// 商品调拨-收货验收参数
    /// </summary>
    [Serializable]
    public class AllotReceiveDetailsPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }
    }
}
