/*
 * Supplies item rows for a bill's custom-item selector by running the stored procedure
 * Web_QueryItemInfo with every query setting passed as a parameter. ExpandColumns tells the pager
 * which extra columns to show. One group holds names read from Bas_PType_ItemType for the chosen
 * item type. The other holds stock-quantity columns, each shown only when its Show flag is on and
 * its matching id is positive. GenerateLatitudeCondtion and SetItemAccountqty build per-item stock
 * sums over three stock tables. All of these read base.queryParams, which SetQueryParams refreshes
 * only in part.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class BillCustomItemDataProvider : MemoryDataProviderBase<BillCustomItemParam>, IPagerDataColumnExpands
    {
        public BillCustomItemDataProvider(BillCustomItemParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {
        }

        /// <summary>
        /// Builds extra WHERE clauses for the alias gq. Type 1 filters by kid and, when cargo space
        /// management is on, by cargoid. Type 2 filters by wid, and type 3 by dealbid. An id of 0
        /// or less adds no clause.
        /// </summary>
        private string GenerateLatitudeCondtion(int type, SqlDbParameters pms)
        {
            var condition = new StringBuilder();
            if (type == 1)
            {
                if (base.queryParams.KID > 0)
                {
                    condition.Append(" and gq.kid= " + base.queryParams.KID ?? "");
                }
                if(base.queryParams.CargoId>0 && UserConfigSetting.mngcargospace)
                {
                    condition.Append(" and gq.cargoid= " + base.queryParams.CargoId ?? "");
                }
            }
            else if (type == 2)
            {
                if (base.queryParams.WID > 0)
                {
                    condition.Append(" and gq.wid= " + base.queryParams.WID ?? "");
                }
            }
            else if (type == 3)
            {
                if (base.queryParams.DealBID > 0)
                {
                    condition.Append(" and gq.dealbid= " + base.queryParams.DealBID ?? "");
                }

            }
            // In costing mode 3, a positive GoodsNumberCostPrice adds four batch conditions. In
            // every other mode, only goodsnumber is added, and only when it is not empty. The
            // parameters are added to the caller's collection, so the caller must run its query
            // with that same collection.
            if (UserConfigSetting.Costing == 3)
            {
                if (base.queryParams.GoodsNumberCostPrice > 0)
                {
                    condition.Append(" and gq.producedate= @producedate");
                    condition.Append(" and gq.validdate= @validdate");
                    condition.Append(" and gq.goodsnumber= @goodsnumber");
                    condition.Append(" and gq.goodscostprice= @goodscostprice");
                    pms.Add("@producedate", base.queryParams.ProduceDate.AsEmptyIfNull());
                    pms.Add("@validdate", base.queryParams.ValidDate.AsEmptyIfNull());
                    pms.Add("@goodsnumber", base.queryParams.GoodsNumber.AsEmptyIfNull());
                    pms.Add("@goodscostprice", base.queryParams.GoodsNumberCostPrice);
                }
            }
            else
            {
                if (base.queryParams.GoodsNumber.IsNotNullOrEmpty())
                {
                    condition.Append(" and gq.goodsnumber= @goodsnumber");
                    pms.Add("@goodsnumber", base.queryParams.GoodsNumber);
                }
            }
            return condition.ToString();
        }

        /// <summary>
        /// For each row, sums Qty from the book, workshop and subcontract stock tables, limited to
        /// that row's id and the query's PID. Each sum is rounded to the configured number of
        /// quantity digits. For example, with 2 digits a sum of 12.34567 becomes 12.35.
        /// </summary>
        private void SetItemAccountqty(DataTable table)
        {
            table.Columns.Add("单位账面库存", typeof(decimal));
            table.Columns.Add("单位车间库存", typeof(decimal));
            table.Columns.Add("单位委外库存", typeof(decimal));
            for (int i = 0; i < table.Rows.Count; i++)
            {

                //获取账面库存
                using (var dbContext = DbContextFactory.Create())
                {
                    var pms = new SqlDbParameters();
                    string sqlaccount = @"SELECT CAST(ISNULL(SUM(gq.Qty),0) AS NUMERIC(28,8)) as accountqty 
                            FROM Main_GoodsStocks_Qty gq where 1=1 " + GenerateLatitudeCondtion(1, pms);
                    sqlaccount += " and gq.ItemID= " + table.Rows[i]["id"].ToString() + "  and gq.pid= " + base.queryParams.PID;
                    var accountrow = dbContext.SelectFirstRow(sqlaccount, pms);
                    if (accountrow != null)
                    {
                        table.Rows[i]["账面库存"] =table.Rows[i]["accountqty"]=Math.Round(accountrow.GetValue<decimal>("accountqty"), DigitConfigSetting.GetRountDigit(DigitType.Qty));
                    }

                    sqlaccount = "";
                    // A fresh collection is created because GenerateLatitudeCondtion adds names
                    // such as @goodsnumber again. Reusing the old collection would give it
                    // duplicate parameter names.
                    pms = new SqlDbParameters();
                    sqlaccount = @"SELECT CAST(ISNULL(SUM(gq.Qty),0) AS NUMERIC(28,8)) as workshopqty 
                            FROM Main_GoodsStocks_Qty_WorkShop gq where 1=1 " + GenerateLatitudeCondtion(2, pms);
                    sqlaccount += " and gq.ItemID= " + table.Rows[i]["id"].ToString() + "  and gq.pid= " + base.queryParams.PID;
                    var workshoprow = dbContext.SelectFirstRow(sqlaccount, pms);
                    if (workshoprow != null)
                    {
                        table.Rows[i]["车间库存"] =table.Rows[i]["workshopqty"]= Math.Round(workshoprow.GetValue<decimal>("workshopqty"), DigitConfigSetting.GetRountDigit(DigitType.Qty));
                    }

                    sqlaccount = "";
                    pms = new SqlDbParameters();
                    sqlaccount = @"SELECT CAST(ISNULL(SUM(gq.Qty),0) AS NUMERIC(28,8)) as subcontractqty 
                            FROM Main_GoodsStocks_Qty_Subcontract gq where 1=1  " + GenerateLatitudeCondtion(3, pms);
                    sqlaccount += " and gq.ItemID= " + table.Rows[i]["id"].ToString() + "  and gq.pid= " + base.queryParams.PID;
                    var isubcontractrow = dbContext.SelectFirstRow(sqlaccount, pms);
                    if (isubcontractrow != null)
                    {
                        table.Rows[i]["委外库存"] = table.Rows[i]["subcontractqty"] = Math.Round(isubcontractrow.GetValue<decimal>("subcontractqty"), DigitConfigSetting.GetRountDigit(DigitType.Qty));
                    }
                }
            }
        }

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // Both entries are added before the loop. The loop then fills every entry in the list
            // whose name matches, including any that were already present.
            list.Add(new ColumnExpandInfo { Name = "customitem" });
            list.Add(new ColumnExpandInfo { Name = "stockqty" });
            foreach (ColumnExpandInfo e in list)
            {
                if (e.Name == "customitem")
                {
                    // A helper is opened for each customitem entry and disposed once its names
                    // have been read.
                    using (var helper = this.CreateDbHelper(base.ConnectionString, true))
                    {
                        foreach (IHashObject item in this.GetExpandColumnNameCollection(base.queryParams.ItemTypeId,base.queryParams.IsCombined, helper))
                        {
                            // Each fullname returned is used as both the caption and the data
                            // field, so the grid binds to a column named after the item type.
                            e.Captions.Add(item.GetValue<String>("colname"));
                            e.DataFields.Add(item.GetValue<String>("colname"));
                        }
                    }
                }
                if (e.Name == "stockqty")
                {
                    // Both conditions must hold. For example, ShowAccountQty set with KID 0 shows
                    // no book-stock column.
                    if (base.queryParams.ShowAccountQty && base.queryParams.KID > 0)
                    {
                        e.Captions.Add("单位账面库存");
                        e.DataFields.Add("accountqty");
                    }
                    if (base.queryParams.ShowWorkShopAccountQty && base.queryParams.WID >0)
                    {
                        e.Captions.Add("单位车间库存");
                        e.DataFields.Add("workshopqty");
                    }
                    if (base.queryParams.ShowAllotAccountQty && base.queryParams.DealBID>0)
                    {
                        e.Captions.Add("单位委外库存");
                        e.DataFields.Add("subcontractqty");
                    }
                }
            }
        }
        private IHashObjectList GetExpandColumnNameCollection(int customId,int customitemform, DbHelper db)
        {
            // Returns one row per matching item type, each with its full name in colname.
            return db.Select("select fullname as colname from Bas_PType_ItemType where itemtypeid="+customId);
        }

        protected override DataTable Query()
        {
            // Every setting is passed to the procedure, including the Show flags and batch values,
            // so filtering and any stock columns are worked out inside Web_QueryItemInfo.
            var pms = new SqlDbParameters();
            pms.Add("@ItemTypeId", base.queryParams.ItemTypeId);
            pms.Add("@FullNameValue", base.queryParams.FullNameValue.Trim());
            pms.Add("@PID", base.queryParams.PID);
            pms.Add("@KID", base.queryParams.KID);
            pms.Add("@Cargoid", base.queryParams.CargoId);
            pms.Add("@WID", base.queryParams.WID);
            pms.Add("@DealBid", base.queryParams.DealBID);
            pms.Add("@GoodsNumberCostPrice", base.queryParams.GoodsNumberCostPrice);
            pms.Add("@producedate", base.queryParams.ProduceDate);
            pms.Add("@validdate", base.queryParams.ValidDate);
            pms.Add("@goodsnumber", base.queryParams.GoodsNumber);
            pms.Add("@ShowAccountQty", base.queryParams.ShowAccountQty);
            pms.Add("@ShowWorkShopAccountQty", base.queryParams.ShowWorkShopAccountQty);
            pms.Add("@ShowAllotAccountQty", base.queryParams.ShowAllotAccountQty);

            pms.Add("@IsAll", base.queryParams.IsAll);
            pms.Add("@@IsOut", base.queryParams.IsOut);
            pms.Add("@MUID", base.queryParams.MUID);
            DataTable dt = new DataTable();

            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                // The empty table created above is replaced by the procedure's result.
                dt = dbContext.QueryDataTable("Web_QueryItemInfo", pms, null, null, CommandType.StoredProcedure);
               
            }
            return dt;
        }

        public override void SetQueryParams(BillCustomItemParam queryParams)
        {
            // Only these five fields are refreshed. The ids, batch values and item type keep
            // whatever the current parameter object already holds.
            base.queryParams.IsAll = queryParams.IsAll;
            base.queryParams.FullNameValue = queryParams.FullNameValue.AsEmptyIfNull();
            base.queryParams.ShowAccountQty = queryParams.ShowAccountQty;
            base.queryParams.ShowAllotAccountQty = queryParams.ShowAllotAccountQty;
            base.queryParams.ShowWorkShopAccountQty = queryParams.ShowWorkShopAccountQty;
        }

        /// <summary>
        /// Copies a hash-object list into a DataTable, taking its columns from the first item's
        /// keys. An empty list gives a table with no columns. Keys that later items have but the
        /// first lacks are not copied.
        /// </summary>
        private static DataTable Convert2DataTable(IHashObjectList list)
        {
            var dataTable = new DataTable();
            if (list.Count == 0)
            {
                return dataTable;
            }
            foreach (var key in list[0].Keys)
            {
                dataTable.Columns.Add(key);
            }
            foreach (var row in list)
            {
                var dataRow = dataTable.NewRow();

                foreach (var key in list[0].Keys)
                {
                    dataRow[key] = row[key];
                }
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }
    }
}
