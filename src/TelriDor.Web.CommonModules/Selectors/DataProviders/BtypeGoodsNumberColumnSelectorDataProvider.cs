/*
 * Loads the batch-number or column selection rows for a customer and product as one in-memory
 * table, with totals. Query sends the operator, department, product, bill type, item, combine
 * flag, SID, "all" flag, text filter and unit rate to Web_BtypeGoodsNumber and returns the columns
 * in lower case. AddSummaryItems names the columns that get totals, and SetQueryParams replaces
 * the parameter object used by the next Query.
 */
using System;
using System.Data;
	
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders {
	[Serializable]
	public class BtypeGoodsNumberColumnSelectorDataProvider : MemoryDataProviderBase<BtypeGoodsNumberColumnSelectorPageParam> {
		
		public BtypeGoodsNumberColumnSelectorDataProvider(BtypeGoodsNumberColumnSelectorPageParam queryParams): base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false) {
		}

		protected override DataTable Query() {

		    var param = new SqlDbParameters();
            param.Add("@OperatorID", this.queryParams.OperatorId);
            param.Add("@DealBID", this.queryParams.DealBID);
            param.Add("@PID", this.queryParams.PID);
            // Batch-number mode is on only when the selector value is exactly "goodsnumber". A
            // null or any other value sends 0.
            param.Add("@isgoodsnumber", queryParams.IsSelectGoodsNumber.AsEmptyIfNull() == "goodsnumber" ? 1 : 0);
            param.Add("@billtypeid", this.queryParams.BillType);
            param.Add("@itemid", this.queryParams.ItemId);
            param.Add("@iscombined", this.queryParams.IsCombined);
            param.Add("@SID", this.queryParams.SID);
            param.Add("@isall", this.queryParams.IsAll);
            param.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
            param.Add("@UnitRate", this.queryParams.UnitRate);
            //NOTE:STARTREGION:289|执行过滤后查询
		    using (var db = this.DbContextFactory.Create()) {
		        // Lower-casing the column names gives callers one fixed spelling for every column
		        // name.
		        return db.QueryDataTable("Web_BtypeGoodsNumber", param, commandType: CommandType.StoredProcedure, columnNameToLower: true);
		    }
            //ENDREGION
		}

        /// <summary>
        /// Adds four summary entries to the grid: quantity, sqty, total amount and floatQty.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("sqty");
            items.Add("total");
            items.Add("floatQty");
        }

		public override void SetQueryParams(BtypeGoodsNumberColumnSelectorPageParam argument) {
			base.queryParams = argument;
        }
	}
}
