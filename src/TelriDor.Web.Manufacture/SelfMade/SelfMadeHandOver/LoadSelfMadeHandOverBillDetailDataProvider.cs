/*
 * Loads the rows for either grid of the HandOverAndRegister page by calling the stored procedure
 * Web_QuerySelfMadeHandOverAndRegisterList with the seven page parameter values. Rows are returned
 * as a DataTable through a connection created from DbContextFactory.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver
{
    /// <summary>
    /// 移交明细数据提供器
    /// </summary>
    [Serializable]
    public class LoadSelfMadeHandOverBillDetailDataProvider : MemoryDataProviderBase<HandOverAndRegisterPageParams>
    {
        /// <summary>
        /// 构造移交明细数据提供器的新实例
        /// </summary>
        public LoadSelfMadeHandOverBillDetailDataProvider(HandOverAndRegisterPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// 设置移交明细数据提供器的查询参数
        /// </summary>
        public override void SetQueryParams(HandOverAndRegisterPageParams argument)
        {
            // Replaces the stored parameters, so the next Query call uses the new values.
            this.queryParams = argument;
        }

        /// <summary>
        /// 加载移交明细数据源
        /// </summary>
        /// <returns>返回移交明细数据源</returns>
        protected override DataTable Query()
        {
            var returnValue = new DataTable();

            using (var conn = this.DbContextFactory.Create())
            {
                SqlDbParameters prms = new SqlDbParameters();

                // IsHandOver and IsIni are passed along with the keys, so one provider class
                // serves both modes of the page.
                prms.Add("@IsHandOver", this.queryParams.IsHandOver);
                prms.Add("@BillNumberId", this.queryParams.BillNumberId);
                prms.Add("@BillId", this.queryParams.BillId);
                prms.Add("@BillType", this.queryParams.BillType);
                prms.Add("@MultiHandOverID", this.queryParams.MultiHandOverID);
                prms.Add("@WorkGroupID", this.queryParams.WorkGroupID);
                prms.Add("@IsIni", this.queryParams.IsIni);

                // Replaces the empty table created above with the stored procedure's result set.
                // The connection is disposed once the call returns.
                returnValue = conn.QueryDataTable("Web_QuerySelfMadeHandOverAndRegisterList", prms, null, null, CommandType.StoredProcedure);
            }

            return returnValue;
        }

    }
}
