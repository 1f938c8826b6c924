/*
 * Serves the detail lines of the chosen source bills to an in-memory pager. Query sends these
 * search params to Web_ImportOrderBill: bill ids, completion filter, operator, bill type, product,
 * flag and warehouse. It then adds a text column that describes each row's unit conversion.
 * SetQueryParams updates only the ids, the product and the completion filter.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Loaders
{
    [Serializable]
    public class BillDetailPagerDataProvider : MemoryDataProviderBase<SearchSourcePageParams>
    {
        public BillDetailPagerDataProvider(SearchSourcePageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }

        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            p.Add("@intBillNumberID", this.queryParams.BillNumberIds.AsEmptyIfNull());
            p.Add("@loadcomplete", this.queryParams.IfComplete);// 1已完成2未完成
            // The operator here comes from UserInfoSetting.UserTypeID, whereas the index provider
            // sends SessionManager.EID.
            p.Add("@chvOperatorID", UserInfoSetting.UserTypeID);
            p.Add("@billtype", this.queryParams.FromBillType);
            p.Add("@ptypeid", this.queryParams.PTypeId.AsEmptyIfNull());
            p.Add("@flag", this.queryParams.Flag);
            p.Add("@cKtypeID", this.queryParams.KTypeId.AsEmptyIfNull());

            DataTable dataTable = new DataTable();
            using (var db = DbContextFactory.Create())
            {
                // The new DataTable is replaced by the procedure's result; a null result skips the
                // column step below and is returned as null.
                dataTable = db.QueryDataTable("Web_ImportOrderBill", p, null, null, CommandType.StoredProcedure);
            }
            if (dataTable != null)
            {
                // Added with only a name, so the column holds strings. The result must also carry
                // munit, munitrate and unit columns, or the row indexer below throws.
                dataTable.Columns.Add("conversionrelationship");
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    // Formats e.g. munit box, munitrate 12.50, unit pcs as "1 box = 12.5 pcs"; the
                    // format drops trailing zeros, and a DBNull rate is shown
                    // as 0.
                    row["conversionrelationship"] = string.Format("1 {0} = {1} {2}", row["munit"], (row["munitrate"] == DBNull.Value ? 0m : Convert.ToDecimal(row["munitrate"])).ToString("0.########"), row["unit"]);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 输入参数变更时，重置参数
        /// </summary>
        public override void SetQueryParams(SearchSourcePageParams queryParams)
        {
            this.queryParams.BillNumberIds = queryParams.BillNumberIds.AsEmptyIfNull();
            this.queryParams.PTypeId = queryParams.PTypeId.AsEmptyIfNull();
            // Other criteria, such as bill type, flag and warehouse, keep whatever values they
            // already had.
            this.queryParams.IfComplete = queryParams.IfComplete;
        }
    }
}
