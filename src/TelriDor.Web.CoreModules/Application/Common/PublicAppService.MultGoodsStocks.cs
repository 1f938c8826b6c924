/*
 * Fills stock figures into lists of PtypeStockDto items for the PublicAppService partial class.
 * The non-batch methods open one connection from _dbConnectionFacotry per call. They loop over the
 * items and pass each item, with that connection, to per-item helpers that write quantities onto
 * the item in place, then return the same list. Which helpers run depends on the item's BillType,
 * on the UserConfigSetting flags PtypeAccountqty and PtypeVirtualStock, and, in MultGoodsQty, on
 * the caller's flags. The batch method instead gathers rows into DataTables, runs stored
 * procedures on a DbContext supplied by the caller, and returns the rows those procedures produce.
 */
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Abstractions;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Models;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using AutoMapper;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // A null list becomes a new empty list and is returned at once, so the loop below only
            // ever sees a non-null, non-empty input.
            List<PtypeStockDto> listPtypeAggregation = ptypeList ?? new List<PtypeStockDto>();

            if (listPtypeAggregation.Count <= 0)
                return listPtypeAggregation;

            // One connection serves every item in the loop and is disposed when the loop ends.
            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var itempType in ptypeList)
                {
                    // Items of the three BillTypeEnmu values checked here take only the
                    // GetFactGoodsStockQty path, which gets no connection; their account and
                    // virtual quantities are left as they came in.
                    if (itempType.BillType == BillTypeEnmu.采购计划单 || itempType.BillType == BillTypeEnmu.采购申请单 || itempType.BillType == BillTypeEnmu.采购请购单)
                    {
                        GetFactGoodsStockQty(itempType);
                    }
                    else
                    {
                        // With PtypeAccountqty off, the account quantity is zeroed and the three
                        // unit-quantity strings are emptied, so the caller sees blank figures
                        // rather than the incoming ones.
                        if (UserConfigSetting.PtypeAccountqty)
                        {
                            GetGoodsStocksQTY(db, itempType);
                        }
                        else
                        {
                            itempType.AccountQTY = 0;
                            itempType.SaleUnitQTY = string.Empty;
                            itempType.BuyUnitQTY = string.Empty;
                            itempType.StockUnitQTY = string.Empty;
                        }
                        // Reset before the optional lookup, so VirtualStockQTY is 0 whenever
                        // PtypeVirtualStock is off.
                        itempType.VirtualStockQTY = 0;
                        if (UserConfigSetting.PtypeVirtualStock)
                        {
                            GetVirtrualStockQty(db, itempType);
                        }
                    }
                }
            }
            // Returns the input list itself; its items were updated in place.
            return ptypeList;
        }

        /// <summary>
        /// Same flow as MultGoodsStocksQTYAndVirtualStockQty, but the non-purchase path calls
        /// GetGoodsAllStocksQTY and GetVirtrualAllStockQty instead.
        /// </summary>
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            List<PtypeStockDto> listPtypeAggregation = ptypeList ?? new List<PtypeStockDto>();

            if (listPtypeAggregation.Count <= 0)
                return listPtypeAggregation;

            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var itempType in ptypeList)
                {
                    if (itempType.BillType == BillTypeEnmu.采购计划单 || itempType.BillType == BillTypeEnmu.采购申请单 || itempType.BillType == BillTypeEnmu.采购请购单)
                    {
                        GetFactGoodsStockQty(itempType);
                    }
                    else
                    {
                        if (UserConfigSetting.PtypeAccountqty)
                        {
                            GetGoodsAllStocksQTY(db, itempType);
                        }
                        else
                        {
                            itempType.AccountQTY = 0;
                            itempType.SaleUnitQTY = string.Empty;
                            itempType.BuyUnitQTY = string.Empty;
                            itempType.StockUnitQTY = string.Empty;
                        }
                        itempType.VirtualStockQTY = 0;
                        if (UserConfigSetting.PtypeVirtualStock)
                        {
                            GetVirtrualAllStockQty(db, itempType);
                        }
                    }
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// Here the branches are independent and gated by the caller's flags. An item of the three
        /// checked bill types with hasFactqty true gets GetFactGoodsStockQty and, if hasAccountqty
        /// is also true, the account and virtual lookups as well; with hasFactqty false those items
        /// get no fact quantity.
        /// </summary>
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            List<PtypeStockDto> listPtypeAggregation = ptypeList ?? new List<PtypeStockDto>();

            if (listPtypeAggregation.Count <= 0)
                return listPtypeAggregation;

            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var itempType in ptypeList)
                {
                    if ((itempType.BillType == BillTypeEnmu.采购计划单 || itempType.BillType == BillTypeEnmu.采购申请单 || itempType.BillType == BillTypeEnmu.采购请购单) && hasFactqty)
                    {
                        GetFactGoodsStockQty(itempType);
                    }
                    // When hasAccountqty is false, AccountQTY, the unit strings and
                    // VirtualStockQTY are not touched and keep their incoming values.
                    if (hasAccountqty)
                    {
                        if (UserConfigSetting.PtypeAccountqty)
                        {
                            GetGoodsStocksQTY(db, itempType);
                        }
                        else
                        {
                            itempType.AccountQTY = 0;
                            itempType.SaleUnitQTY = string.Empty;
                            itempType.BuyUnitQTY = string.Empty;
                            itempType.StockUnitQTY = string.Empty;
                        }
                        itempType.VirtualStockQTY = 0;
                        if (UserConfigSetting.PtypeVirtualStock)
                        {
                            GetVirtrualStockQty(db, itempType);
                        }
                    }
                    // WorkShopQty is zeroed, not left as given, when hasWorkshopqty is false.
                    if (hasWorkshopqty)
                    {
                        GetGoodsWorkShopsQTY(db, itempType);
                    }
                    else
                    {
                        itempType.WorkShopQty = 0;
                    }
                }
            }
            return ptypeList;
        }

        //取商品库存
        public List<PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList, DbContext db)
        {
            // As in the other methods, null or empty input returns an empty list at once; db
            // belongs to the caller and is not disposed here.
            List<PtypeStockDto> listPtypeAggregation = ptypeList ?? new List<PtypeStockDto>();

            if (listPtypeAggregation.Count <= 0)
                return listPtypeAggregation;

            // Columns are added by name only, so each holds strings; these names and their order
            // are what the helper fills and what Web_GetBacthGoodsStocksQTY receives as
            // @TB_GoodsTable.
            var goodsTable = new DataTable();
            string[] goodsColumns = new string[] { "KeyID", "PID", "KID", "ItemID", "CargoID", "IfUseCargo", "GoodsCostPrice", "GoodsNumber", "producedate", "validdate", "stockqtyenddate", "baseunitid", "MUID", "isSelectedGoodsNo" };
            for (int i = 0; i < goodsColumns.Length; i++)
            {
                goodsTable.Columns.Add(goodsColumns[i]);
            }

            // Same pattern for the rows sent to Gp_GetBacthVirtualStockByConfig as
            // @TB_VirtrualTable.
            var virtrualTable = new DataTable();
            string[] virtrualColumns = new string[] { "KeyID", "PID", "KID", "GoodsCostPrice", "GoodsNumber", "producedate", "validdate", "ItemID", "CargoID" };
            for (int i = 0; i < virtrualColumns.Length; i++)
            {
                virtrualTable.Columns.Add(virtrualColumns[i]);
            }

            // Each helper only appends the item's rows to its table; nothing is queried inside the
            // loop, so all items reach the database in one call per procedure.
            foreach (var itempType in ptypeList)
            {
                if (UserConfigSetting.PtypeVirtualStock)
                {
                    GetBacthVirtrualStockQty(virtrualTable, itempType);
                }

                if (UserConfigSetting.PtypeAccountqty)
                {
                    this.CheckGoodsStocksQTY(itempType, goodsTable);
                }
            }

            // With both settings on and both tables non-empty, the goods procedure's rows replace
            // ptypeList and virtual quantities are then matched back by keyID. If only one table
            // has rows, the matching single procedure runs in a branch below instead, and its rows
            // alone become the result.
            if (UserConfigSetting.PtypeAccountqty && UserConfigSetting.PtypeVirtualStock && goodsTable.Rows.Count > 0 && virtrualTable.Rows.Count > 0)
            {
                var goodsParas = new SqlDbParameters();
                goodsParas.Add("@TB_GoodsTable", goodsTable);
                ptypeList = db.Query<PtypeStockDto>("Web_GetBacthGoodsStocksQTY", goodsParas, commandType: CommandType.StoredProcedure).ToList();
                var virtrualParas = new SqlDbParameters();
                virtrualParas.Add("@TB_VirtrualTable", virtrualTable);
                // ToLookup groups the virtual rows by keyID. A key with no rows gives an empty
                // sequence, so FirstOrDefault returns null and the item keeps the 0 set just
                // above. For a keyID with two virtual rows, only the first row's VirtualStockQTY
                // is used.
                var virtrualLookup = db.Query<PtypeStockDto>("Gp_GetBacthVirtualStockByConfig", virtrualParas, commandType: CommandType.StoredProcedure).ToLookup(s => s.keyID);
                foreach (var item in ptypeList)
                {
                    item.VirtualStockQTY = 0;
                    if (virtrualLookup[item.keyID] != null)
                    {
                        if (virtrualLookup[item.keyID].FirstOrDefault() != null)
                        {
                            item.VirtualStockQTY = virtrualLookup[item.keyID].FirstOrDefault().VirtualStockQTY;
                        }
                    }
                }
            }
            else if (UserConfigSetting.PtypeAccountqty && goodsTable.Rows.Count > 0)
            {
                var goodsParasOne = new SqlDbParameters();
                goodsParasOne.Add("@TB_GoodsTable", goodsTable);
                ptypeList = db.Query<PtypeStockDto>("Web_GetBacthGoodsStocksQTY", goodsParasOne, commandType: CommandType.StoredProcedure).ToList();
            }
            else if (UserConfigSetting.PtypeVirtualStock && virtrualTable.Rows.Count > 0)
            {
                var virtrualParas = new SqlDbParameters();
                virtrualParas.Add("@TB_VirtrualTable", virtrualTable);
                ptypeList = db.Query<PtypeStockDto>("Gp_GetBacthVirtualStockByConfig", virtrualParas, commandType: CommandType.StoredProcedure).ToList();
            }
            // ptypeList now holds either the input list, when no procedure ran, or the procedure
            // rows. An empty result is padded with one zeroed item, so callers get at least one
            // entry.
            if (ptypeList.Count == 0)
            {
                var ptypeDto = new PtypeStockDto();
                ptypeDto.AccountQTY = 0;
                ptypeDto.SaleUnitQTY = string.Empty;
                ptypeDto.BuyUnitQTY = string.Empty;
                ptypeDto.StockUnitQTY = string.Empty;
                ptypeDto.VirtualStockQTY = 0;
                ptypeList.Add(ptypeDto);
            }
            return ptypeList;
        }


        /// <summary>
        /// 不检查货位虚拟库存和货位库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyNotCargoID(List<PtypeStockDto> ptypeList)
        {
            List<PtypeStockDto> listPtypeAggregation = ptypeList ?? new List<PtypeStockDto>();

            if (listPtypeAggregation.Count <= 0)
                return listPtypeAggregation;

            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var itempType in ptypeList)
                {
                    // This method has no bill type check, so every item is handled the same way
                    // according to the setting.
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsStocksQTYNotCargoID(db, itempType);
                    }
                    else
                    {
                        itempType.AccountQTY = 0;
                        itempType.SaleUnitQTY = string.Empty;
                        itempType.BuyUnitQTY = string.Empty;
                        itempType.StockUnitQTY = string.Empty;
                    }
                    itempType.VirtualStockQTY = 0;
                    // Called for every item without checking PtypeVirtualStock, unlike the methods
                    // above.
                    GetVirtrualStockQtyNotDate(db, itempType);
                }
            }
            // Returns the same list with its items updated in place.
            return ptypeList;
        }
    }
}
