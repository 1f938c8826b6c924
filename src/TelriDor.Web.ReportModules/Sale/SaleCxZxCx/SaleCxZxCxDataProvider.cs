/*
 * Supplies rows for the best-selling and slow-selling report from the Web_Salable stored
 * procedure. SetQueryParams stores the page parameters. Query maps each of them to a procedure
 * parameter, together with the operator ID from the session, and returns the whole result as one
 * in-memory table.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.ReportModules.Common.ExpandColumn;


using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Sale.SaleCxZxCx
{
    /// <summary>
    /// Marked serializable, as are the page parameters it holds in queryParams.
    /// </summary>
    [Serializable]
    public class SaleCxZxCxDataProvider : MemoryDataProviderBase<SaleCxZxCxPageParams>
    {
        /// <summary>
        /// 构造函数（的重载1）<br/>
        /// </summary>       
        public SaleCxZxCxDataProvider(SaleCxZxCxPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {           
        }

        /// <summary>
        /// Replaces the stored parameter object outright, so every field of the next Query comes
        /// from this argument.
        /// </summary>
        public override void SetQueryParams(SaleCxZxCxPageParams argument) 
        {
            this.queryParams = argument;
        }
        //注意这里没有读过滤器
        protected override DataTable Query()
        {
            SqlDbParameters parameter = new SqlDbParameters();
            // The operator is always taken from the session, not from the page parameters.
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@startdate", queryParams.StartDate);
            parameter.Add("@enddate", queryParams.EndDate);
            parameter.Add("@kid", queryParams.Kid);
            parameter.Add("@percents", queryParams.Percents);
            parameter.Add("@model", queryParams.Model);
            parameter.Add("@usercode", queryParams.UserCode);
            parameter.Add("@fullname", queryParams.FullName);
            parameter.Add("@sorttype", queryParams.SortType);
            parameter.Add("@saleflag", queryParams.SaleFlag);
            parameter.Add("@sid", queryParams.Sid);
            parameter.Add("@unitconvert", queryParams.UnitConvert);
            
            // The table is fully read inside the using block, so it stays usable after the
            // connection is disposed.
            using (IDbContext connection = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return TelriDor.DbConnection.CustomDapperExtensions.QueryDataTable(connection, "Web_Salable", parameter, null, null, CommandType.StoredProcedure, true);
            }
        }

    }
}
