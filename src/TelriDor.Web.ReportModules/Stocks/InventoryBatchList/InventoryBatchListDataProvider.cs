/*
 * Loads the batch-number stock report into memory. SetQueryParams copies incoming page parameters
 * onto queryParams, which Query reads. Query builds stored-procedure parameters from the session,
 * user settings and queryParams. It runs Web_QueryStockGoodsNumber through a fresh DB context,
 * then adds a computed unitrelation text column to every row before returning the table.
 * AddSummaryItems names the three quantity columns to total.
 */
using AutoMapper;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.InventoryBatchList
{
    [Serializable]
    public class InventoryBatchListDataProvider : MemoryDataProviderBase<InventoryBatchListPageParam>
    {
        /// <summary>
        /// 查询库存批号明细表数据
        /// </summary>
        /// <param name="pageparam"></param>
        public InventoryBatchListDataProvider(InventoryBatchListPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }

        public override void SetQueryParams(InventoryBatchListPageParam argument)
        {
            // The self-map copies each matching property of argument onto the existing queryParams
            // object rather than replacing the reference; a new configuration and mapper are built
            // on every call.
            MapperConfiguration config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<InventoryBatchListPageParam, InventoryBatchListPageParam>();
            });
            IMapper mapper = config.CreateMapper();
            mapper.Map(argument, queryParams);
        }

        private DataTable table = new DataTable();

        protected override DataTable Query()
        {
            var dbSqlParameters = new SqlDbParameters();
            // OperatorId and SID are taken from the session and user settings, not from
            // queryParams, so values on the page parameter's own OperatorId or SID are not sent.
            dbSqlParameters.Add("@OperatorId", SessionManager.EID);
            dbSqlParameters.Add("@SID", UserInfoSetting.SID);
            dbSqlParameters.Add("@KID", queryParams.KID);
            dbSqlParameters.Add("@PID", queryParams.PID);
            dbSqlParameters.Add("@CargoID", queryParams.CargoID);
            dbSqlParameters.Add("@PcId", queryParams.PcId);
            dbSqlParameters.Add("@BrandId", queryParams.BrandId);
            dbSqlParameters.Add("@ItemId", queryParams.ItemId);
            dbSqlParameters.Add("@GoodsNumber", queryParams.GoodsNumber);
            dbSqlParameters.Add("@QtyZero", queryParams.QtyZero);
            dbSqlParameters.Add("@IncludeNoGoodsnumber", queryParams.IncludeNoGoodsnumber);

            using (var context = DbContextFactory.Create())
            {
                //%显示数据
                table = context.QueryDataTable("Web_QueryStockGoodsNumber", dbSqlParameters, null, null, CommandType.StoredProcedure);
                // The unitrelation column is added to this same table in place, so the returned
                // table already carries it.
                DoAfterJoin(table);
                return table;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These are column names from the procedure result, so renaming a result column means
            // updating them here.
            items.Add("qty");
            items.Add("stockqty");
            items.Add("floatqty");
        }
        public void DoAfterJoin(DataTable table)
        {
            GetResultTable(table);
        }
        public DataTable GetResultTable(DataTable dt)
        {
            // DataTable.Columns.Add throws if a unitrelation column already exists, so this must
            // run once per freshly queried table.
            dt.Columns.Add("unitrelation", typeof(string));
            var userDouble = UserConfigSetting.DoubleUnit;
            foreach (DataRow row in dt.Rows)
            {
                // With stockfullname "Box" and basefullname "Pc", the text is "1Box=" followed by
                // the rate formatted with 4 as the digit argument, then "Pc"; DBNull values
                // concatenate as empty text.
                row["unitrelation"] = "1" + row["stockfullname"] + "=" + ApplicationUtil.FormatNumberZeroQty(row["rate"], 4) + row["basefullname"];
            }
            return dt;
        }
    }
}
