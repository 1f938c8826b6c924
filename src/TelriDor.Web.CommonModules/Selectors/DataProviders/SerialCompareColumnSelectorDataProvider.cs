/*
 * Fetches one page of serial compare rows for a selector from Web_SearchSerialCompare, using
 * SelectorSpDataProviderBase's paged Query(first, count) form. Filters come from the page
 * parameters and the operator from the session. The row offset is turned into a page number, and
 * an output RowCount parameter is declared alongside.
 */
using System;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SerialCompareColumnSelectorDataProvider : SelectorSpDataProviderBase<SerialCompareColumnSelectorPageParam>
    {
        public SerialCompareColumnSelectorDataProvider(SerialCompareColumnSelectorPageParam queryParams)
            : base(queryParams)
        { }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@OperatorID", SessionManager.EID);
            dbParameters.Add("@InOrOut", queryParams.InOrOut);
            dbParameters.Add("@SID", queryParams.SID);
            dbParameters.Add("@BillType", queryParams.BillType);
            dbParameters.Add("@PID", queryParams.PID);
            dbParameters.Add("@KID", queryParams.KID);
            dbParameters.Add("@CargoId", queryParams.CargoId);
            dbParameters.Add("@WID", queryParams.WID);
            dbParameters.Add("@SubcontractBID", queryParams.DealBId);

            dbParameters.Add("@ItemId", queryParams.ItemId);
            dbParameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            dbParameters.Add("@ProduceDate", queryParams.ProduceDate);
            dbParameters.Add("@ValidDate", queryParams.ValidDate);
            dbParameters.Add("@CostPrice", queryParams.CostPrice);
            dbParameters.Add("@WxProperty", queryParams.WxProperty);
            dbParameters.Add("@LendToSaleOrBuy", queryParams.LendToSaleOrBuy);
            dbParameters.Add("@Serial", queryParams.Serial);

            // The zero-based row offset becomes a one-based page number: first 20 with count 10
            // gives Ceiling(21 / 10) = 3. Count must be positive, since zero would divide by zero.
            dbParameters.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
            dbParameters.Add("@PageSize", count);
            // Registered as an Int32 output with a starting value of 0, so its value after the
            // call is whatever the procedure sets.
            dbParameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
            using (IDbContext db=DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_SearchSerialCompare", dbParameters);
            }
        }
    }
}
