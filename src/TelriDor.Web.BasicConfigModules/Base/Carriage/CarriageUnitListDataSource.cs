/*
 * In-memory list data source for carriage units. Query loads the result of
 * Web_GetCarriageUnitInfo, filtered by user code and full name. SetQueryParams copies new filter
 * values into the stored params that the next Query reads.
 */
#pragma warning disable CS1591

namespace TelriDor.Web.BasicConfigModules.Base.Carriage
{
    using System;
    using System.Data;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Base.Carriage.PageActions;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.FrameWorks;

    [Serializable]
    public class CarriageUnitListDataSource : MemoryDataProviderBase<CarriageUnitListPageParams>
    {
        public CarriageUnitListDataSource(CarriageUnitListPageParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }


        protected override DataTable Query()
        {
            using (var db = ((IDbContextFactory)IocInstance.Resolve<IDbContextFactory>("")).Create())
            {
                var parameters = new SqlDbParameters();
                // A null filter is sent as an empty string, so the procedure always receives a
                // value for both parameters.
                parameters.Add("@UserCode", queryParams.UserCode ?? string.Empty);
                parameters.Add("@FullName", queryParams.FullName ?? string.Empty);
                return db.QueryDataTable("Web_GetCarriageUnitInfo", parameters, commandType: CommandType.StoredProcedure);
            }
        }


        /// <summary>
        /// Only UserCode and FullName are copied; every other field of the stored params keeps its
        /// earlier value.
        /// </summary>
        public override void SetQueryParams(CarriageUnitListPageParams argumenta)
        {
            this.queryParams.UserCode = argumenta.UserCode;
            this.queryParams.FullName = argumenta.FullName;
        }
    }
}
#pragma warning restore CS1591
