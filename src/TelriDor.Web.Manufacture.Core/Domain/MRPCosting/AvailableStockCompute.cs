/*
 * Works out how much of each material is available for an MRP costing run, then spreads that
 * availability across the requirement rows that draw on it. ComputeAvailableStock copies the key
 * fields of each requirement row into a DataTable. It passes that table to a stored procedure for
 * each stock source switched on in the configuration, and writes the returned quantity onto every
 * row with a matching key. From those quantities and a computed loss quantity it derives
 * AvailableQty. ReComputeAvailableStock then walks the rows that share a PID and ItemID in
 * ParDetailID/DetailID order, taking each row's Qty first from workshop, then subcontract, then
 * account stock, and records the balances left for each row.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting
{
    public class AvailableStockCompute
    {
        /// <summary>
        /// Supplies the TenantId that picks the tenant's database in each query helper.
        /// </summary>
        private readonly IUserIdentifier _userIdentifier;
        /// <summary>
        /// Each query helper opens its own connection from this factory and disposes it at the end
        /// of its using block.
        /// </summary>
        private readonly IDbContextFactory _dbfactory;

        /// <summary>
        /// Defaults to the container's shared log but can be replaced; the query helpers write
        /// their caught exceptions to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public AvailableStockCompute(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }

        /// <summary>
        /// Fills the per-source quantities and AvailableQty on the given entities in place and
        /// returns the same list. A null or empty input gives a new empty list, and no query is
        /// run.
        /// </summary>
        public List<MRPReportBillEntity> ComputeAvailableStock(MRPCostingConfig configInput, List<MRPReportBillEntity> result)
        {
            if (result == null || result.Count() <= 0)
            {
                return new List<MRPReportBillEntity>();
            }

            DataTable dt = new DataTable();
            // DataColumnCollection.Add with only a name creates string-typed columns, so every key
            // value travels to the stored procedures as text in this table.
            string[] cols = new string[] { "FromBillnumberID", "FromBillType", "FromBillID", "PID", "ParDetailID", "DetailID", "RequireDate", "Level", "ItemID" };


            foreach (var col in cols)
            {
                dt.Columns.Add(col);
            }


            // One DataRow per entity, in list order. The same table is reused unchanged as the
            // @details parameter for every source query below.
            foreach (var r in result)
            {
                DataRow row = dt.NewRow();
                row["FromBillnumberID"] = r.FromBillnumberID;
                row["FromBillType"] = r.FromBillType;
                row["FromBillID"] = r.FromBillID;
                row["PID"] = r.PID;
                row["ParDetailID"] = r.ParDetailID;
                row["DetailID"] = r.DetailID;
                row["RequireDate"] = r.RequireDate;
                row["Level"] = r.Level;
                row["ItemID"] = r.ItemID;
                dt.Rows.Add(row);
            }

            // Each source block runs only when its flag is exactly true. When a flag is off, that
            // quantity keeps whatever value the entity already held, and it still goes into the
            // AvailableQty sum at the end.
            if (configInput.IfAccountQty == true)
            {
                //获取可用库存表
                IHashObjectList accountqty = GetAccountQty(configInput.IfUseMaterialItem, configInput.KIDs, dt);
                // A failed query returns an empty list from the helper, so this check skips the
                // block and leaves the account quantities as they were.
                if (accountqty != null && accountqty.Count() > 0)
                {
                    foreach (var q in accountqty)
                    {
                        foreach (var r in result)
                        {
                            // The match key is PID, ParDetailID, DetailID and Level, compared
                            // against the returned pid, pardetailid, detailid and level. If
                            // several returned rows match one entity, the last one wins. An entity
                            // with no match keeps its previous value. The loop costs returned rows
                            // times entities.
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                // Takes the decimal.Zero default passed here when the returned
                                // value cannot be read.
                                r.AccountQty = q.GetValue<decimal>("accountqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            // Workshop quantities are filtered by the WIDs id string rather than KIDs.
            if (configInput.IfWorkShopQty == true)
            {
                //获取车间待领用
                IHashObjectList workshopqty = GetWorkShopQty(configInput.IfUseMaterialItem, configInput.WIDs, dt);
                if (workshopqty != null && workshopqty.Count() > 0)
                {
                    foreach (var q in workshopqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.WorkShopQty = q.GetValue<decimal>("workshopqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            // Subcontract quantities are filtered by SubcontractBIDs. This block reads pid as
            // long, while the other blocks read it as int.
            if (configInput.IfSubcontractQty == true)
            {
                //获取委外待领用
                IHashObjectList subcontractqty = GetSubcontractQty(configInput.IfUseMaterialItem, configInput.SubcontractBIDs, dt);
                if (subcontractqty != null && subcontractqty.Count() > 0)
                {
                    foreach (var q in subcontractqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<long>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.SubcontractQty = q.GetValue<decimal>("subcontractqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            // The in-transit purchase query also takes the IfReachDate and IfBuyOverDue switches
            // along with KIDs.
            if (configInput.IfBuyOrderQty == true)
            {
                //获取在途数
                IHashObjectList buyorderqty = GetBuyOrderQty(configInput.IfUseMaterialItem, configInput.KIDs, configInput.IfReachDate, configInput.IfBuyOverDue, dt);
                if (buyorderqty != null && buyorderqty.Count() > 0)
                {
                    foreach (var q in buyorderqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.BuyOrderQty = q.GetValue<decimal>("buyorderqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            // The work-in-progress query gets no id string, only IfEndDate and the details table.
            if (configInput.IfProductQty == true)
            {
                //获取在制量
                IHashObjectList productqty = GetProductQty(configInput.IfUseMaterialItem, configInput.IfEndDate, dt);
                if (productqty != null && productqty.Count() > 0)
                {
                    foreach (var q in productqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.ProductQty = q.GetValue<decimal>("productqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            // Transfer-in-transit quantities use the same KIDs filter as account stock.
            if (configInput.IfAllotQty == true)
            {
                //获取在途调拨量
                IHashObjectList allotqty = GetAllotQty(configInput.IfUseMaterialItem, configInput.KIDs, dt);
                if (allotqty != null && allotqty.Count() > 0)
                {
                    foreach (var q in allotqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.AllotQty = q.GetValue<decimal>("allotqty", decimal.Zero);
                            }
                        }
                    }

                }
            }
            // Sales still to ship also receive the IfSaleOverDue switch. This quantity is
            // subtracted in the final sum.
            if (configInput.IfSaleOrderQty == true)
            {
                //获取销售待出库量
                IHashObjectList saleorderqty = GetSaleOrderQty(configInput.IfUseMaterialItem, configInput.KIDs, configInput.IfSaleOverDue, dt);
                if (saleorderqty != null && saleorderqty.Count() > 0)
                {
                    foreach (var q in saleorderqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.SaleOrderQty = q.GetValue<decimal>("saleorderqty", decimal.Zero);
                            }
                        }
                    }

                }
            }
            // Loss is computed locally, with no database call.
            if (configInput.IfWasteQty == true)
            {
                //获取损耗量
                foreach (var r in result)
                {
                    // Top-level rows (Level 0) and rows with a zero LossRate get no loss.
                    // Otherwise LossRate is treated as a percentage of Qty, for example Qty 200
                    // and LossRate 5 gives 200 × 0.05 = 10 before ToQty.
                    if (r.Level == 0 || r.LossRate == decimal.Zero)
                    {
                        r.WasteQty = decimal.Zero;
                    }
                    else
                    {
                        r.WasteQty = (r.Qty * (r.LossRate / 100)).ToQty();
                    }
                }
            }
            // Pre-occupied quantity uses KIDs and is subtracted in the final sum.
            if (configInput.IfOccupyQty == true)
            {
                //获取预占用量
                IHashObjectList occupyqty = GetOccupyQty(configInput.IfUseMaterialItem, configInput.KIDs, dt);
                if (occupyqty != null && occupyqty.Count() > 0)
                {
                    foreach (var q in occupyqty)
                    {
                        foreach (var r in result)
                        {
                            if (r.PID == q.GetValue<int>("pid") && r.ParDetailID == q.GetValue<int>("pardetailid") && r.DetailID == q.GetValue<int>("detailid") && r.Level == q.GetValue<int>("level"))
                            {
                                r.OccupyQty = q.GetValue<decimal>("occupyqty", decimal.Zero);
                            }
                        }
                    }
                }
            }
            foreach (MRPReportBillEntity r in result)
            {
                // Supply sources are added and demand, occupied and loss quantities are
                // subtracted. For example, account 100, in transit 20, workshop 5, sales 30,
                // occupied 10 and loss 2 gives 100 + 20 + 5 − 30 − 10 − 2 = 83. The result is not
                // clamped and can be negative.
                r.AvailableQty = r.AccountQty + r.BuyOrderQty + r.ProductQty + r.AllotQty - r.SaleOrderQty - r.OccupyQty - r.WasteQty + r.WorkShopQty + r.SubcontractQty;
            }
            return result;
        }


        /// <summary>
        /// Reallocates stock across rows that share PID and ItemID, overwriting AvailableQty,
        /// AccountQty, WorkShopQty and SubcontractQty. When baseinfo is given, the balances come
        /// from baseinfo; otherwise they come from the rows' own values. Returns a new sorted list
        /// built from the same entity objects. A null or empty input gives a new empty list.
        /// </summary>
        public List<MRPReportBillEntity> ReComputeAvailableStock(MRPCostingConfig configInput, List<MRPReportBillEntity> result, List<MRPReportBillEntity> baseinfo = null)
        {
            if (result == null || result.Count() <= 0)
            {
                return new List<MRPReportBillEntity>();
            }

            // The ParDetailID/DetailID order sets which row consumes stock first.
            result = result.OrderBy(m => m.ParDetailID).ThenBy(m => m.DetailID).ToList();

            // In this mode each result row's figures are rebuilt from every baseinfo row with the
            // same PID and ItemID. Rows with no such baseinfo rows are left untouched.
            if (baseinfo != null)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    MRPReportBillEntity r = result[i];
                    decimal stocKqty = decimal.Zero;
                    decimal wasteqty = decimal.Zero;
                    decimal workshopqty = decimal.Zero;
                    decimal subcontractqty = decimal.Zero;
                    decimal accountqty = decimal.Zero;
                    decimal wqty = decimal.Zero;
                    // The first row in this order is the opening balance for the whole group.
                    List<MRPReportBillEntity> tempinfo = baseinfo.Where(m => m.PID == r.PID && m.ItemID == r.ItemID).OrderBy(m => m.ParDetailID).ThenBy(m => m.DetailID).ToList();
                    if (tempinfo.Count > 0)
                    {
                        // The opening stock and the workshop, subcontract and account balances are
                        // all taken from the first baseinfo row of the group.
                        stocKqty = tempinfo[0].AvailableQty;
                        wasteqty = tempinfo[0].WasteQty;
                        workshopqty = tempinfo[0].WorkShopQty;
                        subcontractqty = tempinfo[0].SubcontractQty;
                        accountqty = tempinfo[0].AccountQty;
                        wqty = decimal.Zero;

                        // Each baseinfo row's Qty is covered in a fixed order: workshop stock (if
                        // enabled), then subcontract stock (if enabled and still short), then
                        // account stock. wqty holds the amount covered so far for that row.
                        for (int j = 0; j < tempinfo.Count; j++)
                        {
                            wqty = decimal.Zero;
                            if (configInput.IfWorkShopQty == true)
                            {
                                // Workshop covers the whole Qty only when it is strictly larger;
                                // otherwise all of it is used and the balance drops to zero.
                                if (workshopqty > tempinfo[j].Qty)
                                {
                                    workshopqty = workshopqty - tempinfo[j].Qty <= decimal.Zero ? decimal.Zero : workshopqty - tempinfo[j].Qty;
                                    wqty = tempinfo[j].Qty;
                                }
                                else
                                {
                                    wqty = workshopqty;
                                    workshopqty = decimal.Zero;
                                }
                            }

                            // For example, with Qty 10, workshop 4 and subcontract 3, workshop
                            // gives wqty 4, subcontract adds 3 to give 7, and account must cover
                            // the remaining 3.
                            if (wqty < tempinfo[j].Qty && configInput.IfSubcontractQty == true)
                            {
                                if (subcontractqty > tempinfo[j].Qty - wqty)
                                {
                                    subcontractqty = subcontractqty - (tempinfo[j].Qty - wqty) <= decimal.Zero ? decimal.Zero : subcontractqty - (tempinfo[j].Qty - wqty);
                                    wqty = wqty + (tempinfo[j].Qty - wqty);
                                }
                                else
                                {
                                    wqty = wqty + subcontractqty;
                                    subcontractqty = decimal.Zero;
                                }
                            }

                            // Account stock is always tried last, whatever the configuration
                            // flags. If it is too small, wqty stays below Qty.
                            if (wqty < tempinfo[j].Qty)
                            {
                                if (accountqty > tempinfo[j].Qty - wqty)
                                {
                                    accountqty = accountqty - (tempinfo[j].Qty - wqty) <= decimal.Zero ? decimal.Zero : accountqty - (tempinfo[j].Qty - wqty);
                                    wqty = wqty + (tempinfo[j].Qty - wqty);
                                }
                                else
                                {
                                    wqty = wqty + accountqty;
                                    accountqty = decimal.Zero;
                                }
                            }

                            // Running stock falls by each row's full Qty and is clamped at zero.
                            stocKqty = stocKqty - tempinfo[j].Qty <= decimal.Zero ? decimal.Zero : stocKqty - tempinfo[j].Qty;
                            if (wasteqty > decimal.Zero)
                            {
                                wasteqty = decimal.Zero;
                            }
                            // Loss from the second row onward reduces the running stock. The first
                            // row's loss is not subtracted here, because its AvailableQty already
                            // had its loss taken off in ComputeAvailableStock.
                            if (j > 0)
                            {
                                stocKqty = (stocKqty - tempinfo[j].WasteQty) <= decimal.Zero ? decimal.Zero : (stocKqty - tempinfo[j].WasteQty);
                            }
                        }
                        // The row's own WasteQty comes off after the clamped loop result, so
                        // AvailableQty can end up negative.
                        r.AvailableQty = stocKqty - r.WasteQty;
                        var lastobj = tempinfo[tempinfo.Count - 1];
                        // AccountQty is reset from the group's last baseinfo row as max(0,
                        // AvailableQty − Qty), so the account balance tracked in the loop is not
                        // kept here. Workshop and subcontract keep their loop balances.
                        accountqty = (lastobj.AvailableQty - lastobj.Qty) <= decimal.Zero ? decimal.Zero : lastobj.AvailableQty - lastobj.Qty;
                        r.AccountQty = accountqty;
                        r.WorkShopQty = workshopqty;
                        r.SubcontractQty = subcontractqty;
                    }
                }
            }
            else
            {
                // In this mode each row's current values are the balances it passes on to the
                // later rows of its PID/ItemID group.
                result = result.OrderBy(m => m.ParDetailID).ThenBy(m => m.DetailID).ToList();
                for (int i = 0; i < result.Count; i++)
                {
                    MRPReportBillEntity r = result[i];
                    // The row's own loss comes off the starting stock once, before any allocation.
                    decimal stocKqty = r.AvailableQty;
                    decimal wasteqty = r.WasteQty;
                    stocKqty = stocKqty - wasteqty;
                    decimal workshopqty = r.WorkShopQty;
                    decimal subcontractqty = r.SubcontractQty;
                    decimal accountqty = r.AccountQty;
                    decimal wqty = decimal.Zero;

                    // Starts at i, so the row itself is the first to consume. Later rows with the
                    // same PID and ItemID are overwritten in this pass and again in each later
                    // pass whose row shares their key.
                    for (int j = i; j < result.Count; j++)
                    {
                        if (result[j].PID == r.PID && result[j].ItemID == r.ItemID)
                        {
                            // These locals hold the part of each balance that this one row uses,
                            // so the value written back can show the balance before the row
                            // consumed.
                            decimal workshop = decimal.Zero;
                            decimal subcontract = decimal.Zero;
                            decimal accounty = decimal.Zero;
                            decimal stock = decimal.Zero;
                            decimal waste = decimal.Zero;

                            // Same workshop, subcontract, account order as the baseinfo mode. When
                            // workshop is off, the row gets no workshop part and wqty restarts at
                            // zero.
                            if (configInput.IfWorkShopQty == true)
                            {
                                if (workshopqty > result[j].Qty)
                                {
                                    workshopqty = workshopqty - result[j].Qty <= decimal.Zero ? decimal.Zero : workshopqty - result[j].Qty;
                                    wqty = result[j].Qty;
                                    workshop = result[j].Qty;
                                }
                                else
                                {
                                    wqty = workshopqty;
                                    workshop = workshopqty;
                                    workshopqty = decimal.Zero;
                                }
                            }
                            else
                            {
                                workshop = decimal.Zero;
                                wqty = decimal.Zero;
                            }
                            // Subcontract is tried only when enabled and the row is not yet fully
                            // covered. Otherwise its part for this row is zero.
                            if (wqty < result[j].Qty && configInput.IfSubcontractQty == true)
                            {
                                if (subcontractqty > result[j].Qty - wqty)
                                {
                                    subcontractqty = subcontractqty - (result[j].Qty - wqty) <= decimal.Zero ? decimal.Zero : subcontractqty - (result[j].Qty - wqty);
                                    subcontract = result[j].Qty - wqty;
                                    wqty = wqty + (result[j].Qty - wqty);
                                }
                                else
                                {
                                    wqty = wqty + subcontractqty;
                                    subcontract = subcontractqty;
                                    subcontractqty = decimal.Zero;
                                }
                            }
                            else
                            {
                                subcontract = decimal.Zero;
                            }
                            // As in the other mode, account stock is tried whenever the row is
                            // still short, regardless of flags.
                            if (wqty < result[j].Qty)
                            {
                                if (accountqty > result[j].Qty - wqty)
                                {
                                    accountqty = accountqty - (result[j].Qty - wqty) <= decimal.Zero ? decimal.Zero : accountqty - (result[j].Qty - wqty);
                                    accounty = result[j].Qty - wqty;
                                    wqty = wqty + (result[j].Qty - wqty);
                                }
                                else
                                {
                                    wqty = wqty + accountqty;
                                    accounty = accountqty;
                                    accountqty = decimal.Zero;
                                }
                            }
                            else
                            {
                                accounty = decimal.Zero;
                            }

                            // stock is the part of the running stock this row takes: its full Qty
                            // when more than Qty remains, otherwise all that is left.
                            if (stocKqty - result[j].Qty > decimal.Zero)
                            {
                                stock = result[j].Qty;
                            }
                            else
                            {
                                stock = stocKqty;
                            }
                            stocKqty = stocKqty - result[j].Qty <= decimal.Zero ? decimal.Zero : stocKqty - result[j].Qty;
                            // The starting loss is added back only on the first matching row,
                            // which is the row at index i.
                            if (wasteqty > decimal.Zero)
                            {
                                waste = wasteqty;
                                wasteqty = decimal.Zero;
                            }
                            else
                            {
                                waste = decimal.Zero;
                            }
                            // Adding back this row's part gives the stock on hand before the row
                            // consumed. For example, with two rows of a group, A holding 100 with
                            // loss 5 and Qty 30, and B with Qty 40: the pass for A starts from 95
                            // and writes 100 to A, then 65 to B. The pass for B starts from 65 −
                            // B's loss and adds that loss back, so B stays 65.
                            result[j].AvailableQty = stocKqty + stock + waste;
                            // The same add-back gives the balances before this row's allocation.
                            // Because of this, the row at index i keeps its own starting values
                            // and only the later rows change.
                            result[j].AccountQty = accountqty + accounty;
                            result[j].WorkShopQty = workshopqty + workshop;
                            result[j].SubcontractQty = subcontractqty + subcontract;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 指定日期前的物料库存
        /// </summary>
        private IHashObjectList GetAccountQty(bool ifusematerialitem, string kids, DataTable dt)
        {
            // Starts as an empty list, which is what comes back if the query throws.
            IHashObjectList list = new HashObjectList();
            // Opens a tenant-specific connection for the MRP compute component, disposed when the
            // using block ends.
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    // The material-item switch, KIDs string and details table go to
                    // Gp_MRP_GetAccountQty. The caller reads back columns pid, pardetailid,
                    // detailid, level and accountqty.
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    dbParameters.Add("@kids", kids);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetAccountQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown. The id returned by the first Error
                    // call is logged again in a follow-up message, so the caller just sees an
                    // empty result.
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取待领用量
        /// </summary>
        private IHashObjectList GetWorkShopQty(bool ifusematerialitem, string wids, DataTable dt)
        {
            // Same pattern as GetAccountQty: an empty list on failure, and one connection per
            // call.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    // Workshop rows are filtered by the wids string instead of kids. The caller
                    // expects a workshopqty column.
                    dbParameters.Add("@wids", wids);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetWorkShopQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    // Failures are logged with their error id and turn into an empty result, so
                    // workshop quantities stay as they were.
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取委外待领用
        /// </summary>
        private IHashObjectList GetSubcontractQty(bool ifusematerialitem, string subcontractbids, DataTable dt)
        {
            // Same pattern, with an empty list returned if the procedure fails.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    // Subcontract rows are filtered by the subcontractbids string. The caller
                    // expects a subcontractqty column.
                    dbParameters.Add("@subcontractbids", subcontractbids);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetSubcontractQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 指定日期前的采购订单在途量
        /// </summary>
        private IHashObjectList GetBuyOrderQty(bool ifusematerialitem, string kids, bool ifreachdate, bool ifbuyoverdue, DataTable dt)
        {
            // Same pattern, with an empty list returned on failure.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    dbParameters.Add("@kids", kids);
                    // Two extra switches, ifreachdate and ifbuyoverdue, go to
                    // Gp_MRP_GetBuyOrderQty. The caller expects a buyorderqty column.
                    dbParameters.Add("@ifreachdate", ifreachdate);
                    dbParameters.Add("@ifbuyoverdue", ifbuyoverdue);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetBuyOrderQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 指定时间前的生产在制量
        /// </summary>
        private IHashObjectList GetProductQty(bool ifusematerialitem, bool ifenddate, DataTable dt)
        {
            // Same pattern, with an empty list returned on failure.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    // This query takes no id string; ifenddate and the details table are its only
                    // inputs besides the material-item switch.
                    dbParameters.Add("@ifenddate", ifenddate);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetProductQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }

            return list;
        }

        /// <summary>
        /// 指定日期前的在途调拨量
        /// </summary>
        private IHashObjectList GetAllotQty(bool ifusematerialitem, string kids, DataTable dt)
        {
            // Same pattern, with an empty list returned on failure.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    dbParameters.Add("@kids", kids);
                    dbParameters.Add("@details", dt);

                    #endregion

                    // Transfer quantities come back in an allotqty column, keyed like the other
                    // sources.
                    list = db.Select("Gp_MRP_GetAllotQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 指定日期前的销售待出库量
        /// </summary>
        private IHashObjectList GetSaleOrderQty(bool ifusematerialitem, string kids, bool ifsaleoverdue, DataTable dt)
        {
            // Same pattern, with an empty list returned on failure.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    dbParameters.Add("@kids", kids);
                    // ifsaleoverdue is the only extra switch for the sales query. The caller
                    // expects a saleorderqty column.
                    dbParameters.Add("@ifsaleoverdue", ifsaleoverdue);
                    dbParameters.Add("@details", dt);

                    #endregion

                    list = db.Select("Gp_MRP_GetSaleOrderQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取预占用量
        /// </summary>
        private IHashObjectList GetOccupyQty(bool ifusematerialitem, string kids, DataTable dt)
        {
            // Same pattern, with an empty list returned on failure.
            IHashObjectList list = new HashObjectList();
            using (var db = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {

                    #region 参数

                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@ifusematerialitem", ifusematerialitem);
                    dbParameters.Add("@kids", kids);
                    dbParameters.Add("@details", dt);

                    #endregion

                    // Pre-occupied quantities come back in an occupyqty column, matched on the
                    // same four-field key as the others.
                    list = db.Select("Gp_MRP_GetOccupyQty", dbParameters, null, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    var error1 = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", error1));
                }
            }
            return list;
        }
    }
}
