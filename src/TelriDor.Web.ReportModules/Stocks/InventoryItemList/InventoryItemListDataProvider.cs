/*
 * Loads the free-item stock report into memory. SetQueryParams must run before Query so that
 * queryParams holds the page's filters. Query combines those filters with session and user
 * settings, calls the Web_QueryStockItem stored procedure, and appends a unitrelation text column
 * to each row. AddSummaryItems lists six quantity columns, including the allot ones, as summary
 * totals.
 */
using AutoMapper;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.InventoryItemList
{
    [Serializable]
    public class InventoryItemListDataProvider : MemoryDataProviderBase<InventoryItemListPageParam>
    {
        /// <summary>
        /// 查询库存自由项明细表数据
        /// </summary>
        /// <param name="pageparam"></param>
        public InventoryItemListDataProvider(InventoryItemListPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

        }

        public override void SetQueryParams(InventoryItemListPageParam argument)
        {
            // Maps the type onto itself so each matching property is copied into the existing
            // queryParams instance; a new configuration and mapper are built per call.
            MapperConfiguration config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<InventoryItemListPageParam, InventoryItemListPageParam>();
            });
            IMapper mapper = config.CreateMapper();
            mapper.Map(argument, queryParams);
        }

        private DataTable table = new DataTable();

        protected override DataTable Query()
        {
            var dbSqlParameters = new SqlDbParameters();
            dbSqlParameters.Add("@OperatorId", SessionManager.EID);
            dbSqlParameters.Add("@SID", UserInfoSetting.SID);
            dbSqlParameters.Add("@KID", queryParams.KID);
            dbSqlParameters.Add("@CargoID", queryParams.CargoID);
            dbSqlParameters.Add("@PID", queryParams.PID);
            dbSqlParameters.Add("@PCID", queryParams.PCID);
            dbSqlParameters.Add("@BrandID", queryParams.BrandID);
            dbSqlParameters.Add("@ItemID", queryParams.ItemID);
            // When the allot setting is off, the page's choice is ignored; for example,
            // IncludeAllot 1 with the setting off still sends 0.
            if (UserConfigSetting.UseGoodsAllotIntranAndCheck)
            {
                //使用调拨在途
                dbSqlParameters.Add("@IncludeAllot", queryParams.IncludeAllot);
            }
            else
            {
                dbSqlParameters.Add("@IncludeAllot", 0);
            }

            dbSqlParameters.Add("@QtyZero", queryParams.QtyZero);
            dbSqlParameters.Add("@IncludeNoItem", queryParams.IncludeNoItem);

            using (var context = DbContextFactory.Create())
            {
                //%显示数据
                table = context.QueryDataTable("Web_QueryStockItem", dbSqlParameters, null, null, CommandType.StoredProcedure);
                // Adds unitrelation to the queried table in place before it is returned.
                DoAfterJoin(table);
                return table;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("stockqty");
            items.Add("floatqty");
            // The three allot columns are listed for totals whether or not the allot setting is
            // on.
            items.Add("allotqty");
            items.Add("allotfloatqty");
            items.Add("stockallotqty");
        }
        public void DoAfterJoin(DataTable table)
        {
            GetResultTable(table);
        }
        public DataTable GetResultTable(DataTable dt)
        {
            // A second call on the same table would throw, because the column name would already
            // exist.
            dt.Columns.Add("unitrelation", typeof(string));
            var userDouble = UserConfigSetting.DoubleUnit;
            foreach (DataRow row in dt.Rows)
            {
                // The text is "1", the stock unit name, "=", the rate formatted with 4 as the
                // digit argument, and then the base unit name; DBNull values become empty text.
                row["unitrelation"] = "1" + row["stockfullname"] + "=" + ApplicationUtil.FormatNumberZeroQty(row["rate"], 4) + row["basefullname"];
            }
            return dt;
        }
    }
}
