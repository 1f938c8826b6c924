/*
 * Pages serial-number rows for a selector through stored procedures, building the same long
 * parameter list from the page parameters in both queries. Query asks Web_SearchSerial for one
 * page and passes the total from an output parameter to SetItemCount. QueryExactly calls
 * Web_SearchOneSerial and returns a table only when exactly one row matches, or a one-row empty
 * table when a serial was given but nothing matched. SetQueryParams swaps in the whole parameter
 * object, so every field takes effect on the next query.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using DbConnection = TelriDor.DbConnection.ConnectionUtils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SerialColumnSelectorDataProvider : SelectorSpDataProviderBase<SerialColumnSelectorPageParam>
    {
        public SerialColumnSelectorDataProvider(SerialColumnSelectorPageParam queryParams)
            : base(queryParams)
        {

        }
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            // The operator comes from the session, not from the page parameters.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@InOrOut", queryParams.InOrOut);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@BID", queryParams.BID);
            parameters.Add("@DealBId", queryParams.DealBId);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@KID", queryParams.KID);
            parameters.Add("@CargoId", queryParams.CargoId);
            parameters.Add("@WID", queryParams.WID);
            parameters.Add("@SubcontractBID", queryParams.SubcontractBID);
            parameters.Add("@ItemId", queryParams.ItemId);
            parameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            parameters.Add("@ProduceDate", queryParams.ProduceDate);
            parameters.Add("@ValidDate", queryParams.ValidDate);
            parameters.Add("@CostPrice", queryParams.CostPrice);
            parameters.Add("@WxProperty", queryParams.WxProperty);
            parameters.Add("@LendToSaleOrBuy", queryParams.LendToSaleOrBuy);
            parameters.Add("@Serial", queryParams.Serial);
            // Converts the zero-based first row to a one-based page number: first 40 and count 20
            // give ceiling(41/20) = 3. The decimal cast keeps the division from truncating; a
            // count of 0 throws DivideByZeroException.
            parameters.Add("@PageNo", Math.Ceiling((first + 1) / (decimal)count));
            parameters.Add("@PageSize", count);

            parameters.Add("@FilterRemarks", queryParams.FilterRemarks);
            // Output parameter that receives the total number of matching rows.
            parameters.Add("@RowCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

            using (var context = DbContextFactory.Create())
            {
                var dt = context.QueryDataTable("Web_SearchSerial", parameters, commandType: CommandType.StoredProcedure);
                // The output value can be read only after QueryDataTable has executed the
                // procedure.
                SetItemCount(parameters.Get<int>("@RowCount"));
                return dt;
            }
        }

        protected override DataTable QueryExactly()
        {
            // When FilterRemarks is 1 no exact match is attempted and null is returned.
            if (queryParams.FilterRemarks == 1)
            {
                return null;
            }
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@InOrOut", queryParams.InOrOut);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@BID", queryParams.BID);
            parameters.Add("@DealBId", queryParams.DealBId);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@KID", queryParams.KID);
            parameters.Add("@CargoId", queryParams.CargoId);
            parameters.Add("@WID", queryParams.WID);
            parameters.Add("@SubcontractBID", queryParams.SubcontractBID);
            parameters.Add("@ItemId", queryParams.ItemId);
            parameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            parameters.Add("@ProduceDate", queryParams.ProduceDate);
            parameters.Add("@ValidDate", queryParams.ValidDate);
            parameters.Add("@CostPrice", queryParams.CostPrice);
            parameters.Add("@WxProperty", queryParams.WxProperty);
            parameters.Add("@LendToSaleOrBuy", queryParams.LendToSaleOrBuy);
            parameters.Add("@Serial", queryParams.Serial);
            using (var context = DbContextFactory.Create())
            {
                var dt = context.QueryDataTable("Web_SearchOneSerial", parameters, commandType: CommandType.StoredProcedure);
                // A serial that matches nothing yields a table with no columns and one blank row,
                // which differs from the null returned below.
                if (dt != null && !string.IsNullOrEmpty(queryParams.Serial) && dt.Rows.Count == 0)
                {
                    DataTable dt1 = new DataTable();
                    dt1.Rows.Add(dt1.NewRow());
                    return dt1;
                }
                // Zero rows or several rows mean there is no single match, so null is returned; a
                // null table from the call also comes back as null.
                if (dt != null && (dt.Rows.Count > 1 || dt.Rows.Count == 0))
                { 
                    return null;
                }
                return dt;
            }
        }

        /// <summary>
        /// Replaces the held object by reference instead of copying selected fields.
        /// </summary>
        public override void SetQueryParams(SerialColumnSelectorPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }
}
