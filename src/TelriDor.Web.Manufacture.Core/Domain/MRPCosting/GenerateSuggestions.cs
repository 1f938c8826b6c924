/*
 * Turns exploded BOM demand rows into three suggestion lists, for in-house production, outsourcing
 * and purchase, and stores them on the MRP result object. CombineSuggestions clones the rows and
 * fills each clone's material settings from one stored-procedure lookup. It then filters each list
 * and optionally merges it, and hands each list to a builder that maps rows to suggestion
 * entities. The in-house and outsourced builders look up parent rows in the caller's unmerged
 * AdjustBill. All three builders date their suggestions through two calendar queries against the
 * database. Every database step opens its own tenant connection, and on error it logs and returns
 * its partial or unchanged result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using TelriDor;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting
{
    /// <summary>
    /// Holds no state that changes between calls apart from its injected services, so
    /// CombineSuggestions can run more than once on one instance; each call writes only into the
    /// MRPIndexEntity it is given.
    /// </summary>
    public class GenerateSuggestions
    {
        #region Service

        /// <summary>
        /// Must be assigned before any query fails. Every catch block calls Logger.Error twice:
        /// first to record the exception and get back an error ID, then to log a message carrying
        /// that ID.
        /// </summary>
        public ILogger Logger { get; set; }
        /// <summary>
        /// Supplies the TenantId that selects the database for every connection this class opens.
        /// </summary>
        readonly IUserIdentifier _userIdentifier;
        /// <summary>
        /// Creates a new MRPCompute connection for each query. GetMRPPtypeInfos, GetBuyDate and
        /// GetWorkDay each dispose theirs at the end of the call.
        /// </summary>
        readonly IDbContextFactory _dbfactory;
        /// <summary>
        /// Lower bound for dating: rows whose RequireDate is not later than this value get no start
        /// or end date.
        /// </summary>
        private DateTime mintime { get; set; }

        /// <summary>
        /// Takes the two services used for database access. Logger and mintime are not set here, so
        /// mintime keeps the DateTime default and the date check in the builders passes for any
        /// later RequireDate.
        /// </summary>
        public GenerateSuggestions(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }

        #endregion

        /// <summary>
        /// 合并方式
        /// </summary>
        /// <param name="isadjust"></param>
        /// <param name="configInput"></param>
        /// <param name="mrpdto"></param>
        public void CombineSuggestions(bool isadjust, MRPCostingConfig configInput, ref MRPIndexEntity mrpdto)
        {
            #region 展开BOM后得到的结果集

            // The three lists are reset first, so every early exit below leaves them empty rather
            // than null.
            mrpdto.SelfMadeBill = new List<MRPSelfMadeEntity>();//自制
            mrpdto.SubcontractBill = new List<MRPSubcontractEntity>();//委外
            mrpdto.BuyBill = new List<MRPBuyEntity>();//采购
            

            // 0 means no merging: every qualifying row becomes its own suggestion. Any other value
            // merges by CombineRule.
            int ifsamecombine = configInput.IfSameCombine;//是否同材料合并

            // 0 merges by PID only. Any other value merges by PID and ItemID.
            int ifcombinerule = configInput.CombineRule;//合并规则

            #endregion

            // Working copy of the input rows. Every later pass reads from it, and the purchase
            // pass also merges into its rows directly.
            List<MRPAdjustBOMEntity> bomlist = new List<MRPAdjustBOMEntity>();//展开后的结果集

            // The input rows are cloned before anything else, so the ItemID reset and the later
            // merging do not touch mrpdto.AdjustBill. GenerateSelfMade and GenerateSubcontract
            // still read that list to find parent rows.
            foreach (var item in mrpdto.AdjustBill)//根据是否同一材料统一归集汇总规则，对物料进行清洗
            {
                // With material items turned off, the item is cleared, so rows that differ only by
                // item merge together and no suggestion carries an item.
                if (!configInput.IfUseMaterialItem)
                {
                    // This assignment changes the row in mrpdto.AdjustBill itself, before it is
                    // cloned. The cleared item is therefore visible both in the clone and in
                    // AdjustBill, where GenerateSelfMade and GenerateSubcontract look up parents.
                    item.ItemID = 0;
                    item.ItemName =string.Empty;

                }
                // Only the clone enters bomlist, so the PtypeInfo and SubcontractPrice set below
                // and all later merging stay off the AdjustBill rows.
                bomlist.Add(item.Clone());
            }
            // With no input rows the method returns with the three empty lists set at the top, and
            // no database call is made.
            if (bomlist.Count > 0)
            {
                
                // Builds a comma-separated PID list for one stored-procedure call. Duplicate PIDs
                // are passed as they come.
                List<MRPPtypeInfo> ptypeinfos = GetMRPPtypeInfos(string.Join(",", bomlist.Select(i => i.PID)));

                // If the lookup returns nothing, including after a logged database error, all
                // three suggestion lists stay empty.
                if (ptypeinfos != null && ptypeinfos.Count() > 0)
                {
                    // Each returned PID is matched against every row, a full scan per lookup
                    // entry. If the lookup returns the same PID twice, the later entry overwrites
                    // the values set from the earlier one.
                    foreach (var p in ptypeinfos)
                    {
                        foreach (var h in bomlist)
                        {
                            if (p.PID == h.PID)
                            {
                                // PtypeInfo is rebuilt for every row with the same PID, so several
                                // BOM rows for one material each get their own copy. Rows whose
                                // PID is not returned by the lookup keep the PtypeInfo that Clone
                                // gave them.
                                h.PtypeInfo = new Entity.MRPPtypeEntity
                                {
                                    SubcontractTax = configInput.Gridtype == 1 || configInput.Gridtype == 4 ? p.PtypeInfo.SubcontractTax ?? configInput.DefaultTaxRate : 0,
                                    IsOutBuy = p.PtypeInfo.IsOutBuy,
                                    IsSubcontract = p.PtypeInfo.IsSubcontract,
                                    IsSelfMade = p.PtypeInfo.IsSelfMade,
                                    BuyPeriod = p.PtypeInfo.BuyPeriod ?? 0,
                                    ProductionPeriod = p.PtypeInfo.ProductionPeriod ?? 0,//产品系列的供应周期
                                    SubcontractPeriod = p.PtypeInfo.SubcontractPeriod ?? 0,//产品系列的供应周期
                                    WorkBID = p.PtypeInfo.WorkBID,
                                    WorkBFullName = p.PtypeInfo.WorkBFullName,
                                    WorkBUserCode = p.PtypeInfo.WorkBUserCode,
                                    BuyTax = configInput.Gridtype == 1 || configInput.Gridtype == 4 ? p.PtypeInfo.BuyTax ?? configInput.DefaultTaxRate : 0,
                                    DealBID = p.PtypeInfo.DealBID,
                                    DealBFullName = p.PtypeInfo.DealBFullName,
                                    DealBUserCode = p.PtypeInfo.DealBUserCode,
                                    Discount = configInput.Gridtype == 2 || configInput.Gridtype == 4 ? p.PtypeInfo.Discount ?? configInput.ZekouValue : 1,
                                    CID = p.PtypeInfo.CID,
                                    WID = p.PtypeInfo.WID,
                                    WFullName = p.PtypeInfo.WFullName,
                                    WUserCode = p.PtypeInfo.WUserCode,
                                    KID = p.PtypeInfo.KID,
                                    KFullName = p.PtypeInfo.KFullName,
                                    KUserCode = p.PtypeInfo.KUserCode,
                                    MinBuyQty = p.PtypeInfo.MinBuyQty,
                                    ItemID = configInput.IfUseMaterialItem ? p.PtypeInfo.ItemID : 0,
                                    ItemName = configInput.IfUseMaterialItem ? p.PtypeInfo.ItemName : string.Empty,
                                    UID = p.PtypeInfo.UID,
                                    MUID = p.PtypeInfo.MUID,
                                    BuyUnitID = p.PtypeInfo.BuyUnitID,
                                    SaleUnitID = p.PtypeInfo.SaleUnitID,
                                    StockUnitID = p.PtypeInfo.StockUnitID,

                                    BuyUnitRate = p.PtypeInfo.BuyUnitRate,
                                    SaleUnitRate = p.PtypeInfo.SaleUnitRate,
                                    StockUnitRate = p.PtypeInfo.StockUnitRate,
                                    BuyUnitMinBuyQty = p.PtypeInfo.BuyUnitMinBuyQty,
                                    SaleUnitMinBuyQty = p.PtypeInfo.SaleUnitMinBuyQty,
                                    StockUnitMinBuyQty = p.PtypeInfo.StockUnitMinBuyQty,
                                     SubcontractPrice=p.PtypeInfo.SubcontractPrice,

                                    
                                };
                                // The row-level SubcontractPrice is copied as well, because
                                // GenerateSubcontract reads the price from the row, not from
                                // PtypeInfo.
                                h.SubcontractPrice = p.PtypeInfo.SubcontractPrice;
                            }
                        }
                    }


                    //如果选择了同材料统一归集汇总滤网
                    List<MRPAdjustBOMEntity> tmpbomlist = new List<MRPAdjustBOMEntity>();
                    // tmpbomlist2 is the in-house candidate list after the parent-first filter.
                    // tmpbomlist, declared above, receives the final in-house rows, merged or not.
                    List<MRPAdjustBOMEntity> tmpbomlist2 = new List<MRPAdjustBOMEntity>();

                    //第一步：按物料维度归集自制件列表需求量，制作部分需求量清单
                    foreach (var item in bomlist)
                    {
                        // With IfUseMaterial on, a row is kept only if no row in bomlist lists its
                        // PID as MaterialPID under the same ParDetailID. It must also be
                        // top-level, or have exactly one already-kept parent (DetailID equal to
                        // its ParDetailID, one level up). Because the parent must already be in
                        // tmpbomlist2, this depends on bomlist listing parents before children.
                        // Example: a level-1 row with ParDetailID 10 is kept only if the level-0
                        // row with DetailID 10 was kept earlier in the loop. If that parent was
                        // dropped, everything below it is dropped too.
                        if (configInput.IfUseMaterial)//取BOM展开表中按统一归集的流水中的上层父流水ID已成功合并清单内的流水ID
                        {
                            //如果上层材料流水ID在自制件的流水表中存在，则将此条流水放在自制结果集
                            if (bomlist.Count(m => m.MaterialPID == item.PID && m.ParDetailID == item.ParDetailID) == 0 && (tmpbomlist2.Count(m => m.DetailID == item.ParDetailID && m.Level == item.Level - 1) == 1 || item.Level == 0))
                            {
                                // A second clone, so the in-place merging below changes only this
                                // list and not bomlist, which the outsourced and purchase passes
                                // read afterwards.
                                tmpbomlist2.Add(item.Clone());
                            }
                        }
                        else
                        {
                            // With IfUseMaterial off, every row is a candidate and the hierarchy
                            // plays no part in the choice.
                            tmpbomlist2.Add(item.Clone());
                        }
                    }


                    //归集自制物料汇总查看是否批量计算建议量
                    if (ifsamecombine == 0)//仅归集自制
                    {
                        // Only materials marked for in-house production that have positive demand
                        // are kept.
                        foreach (var item in tmpbomlist2.Where(i => i.PtypeInfo.IsSelfMade && i.RequireQty > decimal.Zero).ToList())
                        {
                            // Rows go in as they are, one suggestion per row, so the same material
                            // can appear several times with separate quantities and source bills.
                            tmpbomlist.Add(item);
                        }
                    }
                    else
                    {
                        List<MRPAdjustBOMEntity> tmpbatchbomlist = new List<MRPAdjustBOMEntity>();
                        // The combined path applies the same flag and positive-demand filter
                        // before grouping, so rows with zero or negative RequireQty never add to a
                        // group's totals.
                        tmpbatchbomlist = tmpbomlist2.Where(i => i.PtypeInfo.IsSelfMade && i.RequireQty > decimal.Zero).ToList();
                        // qty and requireqty are overwritten for each new group before they are
                        // read, so their starting 0 has no effect.
                        decimal qty = 0;
                        decimal requireqty = 0;
                        // Rule 0 groups by PID alone, so rows for one material under different
                        // items collapse into one row that keeps the first row's ItemID.
                        if (ifcombinerule == 0)
                        {
                            foreach (var item in tmpbatchbomlist)
                            {
                                //纵向履历合并
                                if (!tmpbomlist.Exists(t => t.PID == item.PID))
                                {

                                    // Group totals are taken over all rows with this PID, one scan
                                    // per group, so the loop is quadratic in the number of
                                    // candidate rows. Example: three rows for PID 7 with
                                    // RequireQty 2, 3 and 4 give a merged RequireQty of 9.
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.Qty);
                                    // RequireQty is summed separately from Qty and both are kept.
                                    // The builders base the suggested quantity on RequireQty, not
                                    // Qty.
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.RequireQty);
                                    // tempitem is the same object as the first row of its group,
                                    // not a copy. That first row is changed in place to carry the
                                    // group totals, and the Exists check on tmpbomlist then skips
                                    // the rest of the group.
                                    var tempitem = item;
                                    // Qty is less than the group sum only when the group has more
                                    // than one row (with positive quantities). Only then are the
                                    // source-bill fields joined. Example: two rows for PID 7 with
                                    // Qty 3 and 5 and bill codes A and B become one row with Qty 8
                                    // and FromBillCode "A, B". A single-row group keeps its own
                                    // bill fields.
                                    if (tempitem.Qty < qty)
                                    {
                                        // Source fields are joined in list order with ", " and
                                        // duplicates are not removed, so two rows from one bill
                                        // show that bill twice.
                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillType));

                                    }
                                    // If the other rows in the group have zero Qty, the branch
                                    // above is skipped. The merged row then keeps only its own
                                    // source fields, yet still carries the summed RequireQty.
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    // Only the first row of each group reaches tmpbomlist. The
                                    // other rows stay unchanged in tmpbatchbomlist and go no
                                    // further.
                                    tmpbomlist.Add(tempitem);

                                }
                            }
                        }
                        else
                        {
                            // Any rule other than 0 groups by PID and ItemID together. Example:
                            // PID 7 with ItemID 1 and PID 7 with ItemID 2 stay two suggestions,
                            // while two rows of PID 7 with ItemID 1 merge. When material items are
                            // off, every ItemID was set to 0 above, so this rule then acts like
                            // grouping by PID.
                            foreach (var item in tmpbatchbomlist)
                            {
                                //横向履历合并
                                if (!tmpbomlist.Exists(t => t.PID == item.PID && t.ItemID == item.ItemID))
                                {

                                    // The grouping key here and in the Exists check above must
                                    // stay the same, or a row would be counted in one group but
                                    // added under another.
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.Qty);
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.RequireQty);
                                    var tempitem = item;
                                    if (tempitem.Qty < qty)
                                    {
                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillType));
                                    }
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    tmpbomlist.Add(tempitem);
                                }
                            }
                        }

                    }
                    //归集自制物料汇总查看是否批量计算建议量--END



                    //第二步：按物料维度归集委外件列表需求量，制作委外需求量清单
                    List<MRPAdjustBOMEntity> tmpbomlist3 = new List<MRPAdjustBOMEntity>();
                    // tmpbomlist4 holds the outsourced candidates after the parent-first filter.
                    // tmpbomlist3 receives the final outsourced rows.
                    List<MRPAdjustBOMEntity> tmpbomlist4 = new List<MRPAdjustBOMEntity>();


                    // Reads the full bomlist again, so a material flagged both in-house and
                    // outsourced yields a suggestion in each list.
                    foreach (var item in bomlist)
                    {
                        if (configInput.IfUseMaterial)//取BOM展开表中按统一归集的流水中的上层父流水ID已成功合并清单内的流水ID
                        {
                            // Same parent-first filter as the in-house pass, run again on its own
                            // list so the outsourced list is chosen independently of the in-house
                            // result.
                            if (bomlist.Count(m => m.MaterialPID == item.PID && m.ParDetailID == item.ParDetailID) == 0 && (tmpbomlist4.Count(m => m.DetailID == item.ParDetailID && m.Level == item.Level - 1) == 1 || item.Level == 0))
                            {
                                // New clones, so merges here cannot alter the in-house rows or
                                // bomlist.
                                tmpbomlist4.Add(item.Clone());
                            }
                        }
                        else
                        {
                            tmpbomlist4.Add(item.Clone());
                        }
                    }


                    //归集委外物料汇总查看是否批量计算建议量
                    if (ifsamecombine == 0)//仅归集委外
                    {
                        // Only materials marked for outsourcing that have positive demand are
                        // kept.
                        foreach (var item in tmpbomlist4.Where(i => i.PtypeInfo.IsSubcontract && i.RequireQty > decimal.Zero).ToList())
                        {
                            tmpbomlist3.Add(item);
                        }
                    }
                    else
                    {
                        List<MRPAdjustBOMEntity> tmpbatchbomlist = new List<MRPAdjustBOMEntity>();
                        // Same positive-demand filter as the in-house pass, but on IsSubcontract.
                        tmpbatchbomlist = tmpbomlist4.Where(i => i.PtypeInfo.IsSubcontract && i.RequireQty > decimal.Zero).ToList();
                        decimal qty = 0;
                        decimal requireqty = 0;
                        // Grouping by PID alone. The first row of each group keeps its other
                        // fields, such as ItemID, BOMID and its dates.
                        if (ifcombinerule == 0)//纵面合并
                        {
                            foreach (var item in tmpbatchbomlist)
                            {
                                if (!tmpbomlist3.Exists(t => t.PID == item.PID))
                                {

                                    // Example: two outsourced rows for PID 12 with Qty 4 and 6
                                    // become one row with Qty 10, with both source bills joined.
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.Qty);
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.RequireQty);
                                    var tempitem = item;
                                    if (tempitem.Qty < qty)
                                    {
                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillType));
                                    }
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    tmpbomlist3.Add(tempitem);

                                }
                            }
                        }
                        else
                        {
                            // Groups by PID and ItemID, as in the in-house pass.
                            foreach (var item in tmpbatchbomlist)
                            {
                                if (!tmpbomlist3.Exists(t => t.PID == item.PID && t.ItemID == item.ItemID))
                                {
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.Qty);
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.RequireQty);
                                    var tempitem = item;
                                    if (tempitem.Qty < qty)
                                    {
                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillType));

                                    }
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    tmpbomlist3.Add(tempitem);
                                }
                            }

                        }

                    }
                    //归集委外物料汇总查看是否批量计算建议量--END




                    //第三步：按物料维度归集外采件列表需求量，制作采购件需求量清单
                    List<MRPAdjustBOMEntity> tmpbomlist5 = new List<MRPAdjustBOMEntity>();

                    //归集外采物料汇总查看是否批量计算建议量
                    if (ifsamecombine == 0)//仅归集外采
                    {
                        // The purchase pass reads bomlist directly. It skips the parent-first
                        // filter and the RequireQty > 0 filter that the in-house and outsourced
                        // passes apply, so rows with zero or negative demand also reach the
                        // purchase list.
                        foreach (var item in bomlist.Where(i => i.PtypeInfo.IsOutBuy).ToList())
                        {
                            // These are bomlist's own objects, not clones. In this unmerged path
                            // nothing changes them further.
                            tmpbomlist5.Add(item);
                        }
                    }
                    else
                    {
                        List<MRPAdjustBOMEntity> tmpbatchbomlist = new List<MRPAdjustBOMEntity>();
                        // Here too the rows are bomlist's own objects, so the merge below writes
                        // its totals into bomlist. That does not reach the earlier passes only
                        // because they already took their clones. Moving this step before them
                        // would feed merged totals into their filters.
                        tmpbatchbomlist = bomlist.Where(i => i.PtypeInfo.IsOutBuy).ToList();
                        decimal qty = 0;
                        decimal requireqty = 0;

                        // Rows with zero or negative RequireQty stay in the group here, so a
                        // merged purchase total is the net sum. Example: RequireQty 5 and -2 for
                        // one PID merge to 3.
                        if (ifcombinerule == 0)//纵增合并
                        {
                            foreach (var item in tmpbatchbomlist)
                            {
                                if (!tmpbomlist5.Exists(t => t.PID == item.PID))
                                {
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.Qty);
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID).Sum(x => x.RequireQty);

                                    var tempitem = item;

                                    if (tempitem.Qty < qty)
                                    {


                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID).Select(p => p.FromBillType));

                                    }
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    tmpbomlist5.Add(tempitem);
                                }
                            }
                        }
                        else//横向归集
                        {
                            // Groups by PID and ItemID. Rows with the same PID but a different
                            // ItemID stay separate purchase suggestions.
                            foreach (var item in tmpbatchbomlist)
                            {
                                if (!tmpbomlist5.Exists(t => t.PID == item.PID && t.ItemID == item.ItemID))
                                {
                                    qty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.Qty);
                                    requireqty = tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Sum(x => x.RequireQty);

                                    var tempitem = item;

                                    if (tempitem.Qty < qty)
                                    {


                                        tempitem.FromBillID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillID));
                                        tempitem.FromBillCode = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillCode));
                                        tempitem.FromBillnumberID = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillnumberID));
                                        tempitem.FromBillType = string.Join(", ", tmpbatchbomlist.Where(t => t.PID == item.PID && t.ItemID == item.ItemID).Select(p => p.FromBillType));
                                    }
                                    tempitem.Qty = qty;
                                    tempitem.RequireQty = requireqty;
                                    tmpbomlist5.Add(tempitem);
                                }
                            }

                        }

                    }

                    //归集外采物料汇总查看是否批量计算建议量--END

                    #region 将自制结果集加入主集里
                    if (tmpbomlist != null && tmpbomlist.Count() > 0)
                    {
                        //获得自制清单结果集
                        mrpdto.SelfMadeBill = GenerateSelfMade(isadjust, configInput, mrpdto.AdjustBill, tmpbomlist);
                    
                      
                    }
                    #endregion

                    #region 将委外结果集加入主集里
                    // An empty result leaves in place the empty list set at the top of the method.
                    if (tmpbomlist3 != null && tmpbomlist3.Count() > 0)
                    {
                        // mrpdto.AdjustBill is passed as the parent source, so parents are found
                        // among the unmerged input rows, whose DetailIDs no merge has touched.
                        mrpdto.SubcontractBill = GenerateSubcontract(isadjust, configInput, mrpdto.AdjustBill, tmpbomlist3);
                        
                    }
                    #endregion

                    #region 将外采结果集加入主集里
                    // The purchase list gets a row for every IsOutBuy material whatever its
                    // demand, so it is non-empty whenever any looked-up material is flagged for
                    // purchase.
                    if (tmpbomlist5 != null && tmpbomlist5.Count() > 0)
                    {


                        // GenerateBuy also takes AdjustBill, but it builds each suggestion from
                        // its own row only.
                        mrpdto.BuyBill = GenerateBuy(isadjust, configInput, mrpdto.AdjustBill, tmpbomlist5);
                        
                    }
                    #endregion

                   

                }
            }

        }

        /// <summary>
        /// 获得产品系列接口
        /// </summary>
        /// <param name="pids"></param>
        /// <returns></returns>
        private List<MRPPtypeInfo> GetMRPPtypeInfos(string pids)
        {
            // Stays empty when the procedure returns no rows. It keeps any rows already read if an
            // exception stops the loop part way.
            var result = new List<MRPPtypeInfo>();
            // Opens a new inventory connection for the current tenant on every call.
            using (var cmd = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    var dataParameters = new SqlDbParameters();

                    // The PIDs go as a single comma-separated string, and the stored procedure
                    // splits it.
                    dataParameters.Add("@pids", pids);

                    // The stored procedure returns one row per PID with the material's flags, lead
                    // times, tax, discount, unit and default partner fields.
                    var list = cmd.Select(

                 "Gp_MRP_GetMRPPtypeInfos",

                  dataParameters,

                  null,

                  null,

                  CommandType.StoredProcedure);

                    if (list != null && list.Count > 0)
                    {
                        // Each row is read through IHashObject by lower-case column name.
                        foreach (IHashObject dynObj in list)
                        {
                            // Text columns default to an empty string when absent. Tax, discount,
                            // periods, unit rates and minimum quantities stay nullable, so null
                            // reaches CombineSuggestions. There tax, discount and periods are
                            // replaced by config values or 0, and the rest are copied as they are.
                            result.Add(
                                new MRPPtypeInfo
                                {
                                    PID = dynObj.GetValue<int>("pid"),
                                    PtypeInfo = new MRPPtypeEntity
                                    {
                                        SubcontractTax = dynObj.GetValue<decimal?>("subcontracttax"),
                                        IsOutBuy = dynObj.GetValue<bool>("isoutbuy"),
                                        IsSubcontract = dynObj.GetValue<bool>("issubcontract"),
                                        IsSelfMade = dynObj.GetValue<bool>("isselfmade"),
                                        BuyPeriod = dynObj.GetValue<int?>("buyperiod"),
                                        ProductionPeriod = dynObj.GetValue<int?>("productionperiod"),
                                        SubcontractPeriod = dynObj.GetValue<int?>("subcontractperiod"),
                                        WorkBID = dynObj.GetValue<int>("workbid"),
                                        WorkBFullName = dynObj.GetValue<string>("workbfullname", string.Empty),
                                        WorkBUserCode = dynObj.GetValue<string>("workbusercode", string.Empty),
                                        BuyTax = dynObj.GetValue<decimal?>("buytax"),
                                        DealBID = dynObj.GetValue<int>("dealbid"),
                                        DealBFullName = dynObj.GetValue<string>("dealbfullname", string.Empty),
                                        DealBUserCode = dynObj.GetValue<string>("dealbusercode", string.Empty),
                                        Discount = dynObj.GetValue<decimal?>("discount"),
                                        CID = dynObj.GetValue<int>("cid"),
                                        WID = dynObj.GetValue<int>("wid"),
                                        WFullName = dynObj.GetValue<string>("wfullname", string.Empty),
                                        WUserCode = dynObj.GetValue<string>("wusercode", string.Empty),
                                        KID = dynObj.GetValue<int>("kid"),
                                        KFullName = dynObj.GetValue<string>("kfullname", string.Empty),
                                        KUserCode = dynObj.GetValue<string>("kusercode", string.Empty),
                                        BuyUnitID = dynObj.GetValue<int>("buyunitid"),
                                        SaleUnitID = dynObj.GetValue<int>("saleunitid"),
                                        StockUnitID = dynObj.GetValue<int>("stockunitid"),
                                        BuyUnitRate = dynObj.GetValue<decimal?>("buyunitrate"),
                                        SaleUnitRate = dynObj.GetValue<decimal?>("saleunitrate"),
                                        StockUnitRate = dynObj.GetValue<decimal?>("stockunitrate"),
                                        BuyUnitMinBuyQty = dynObj.GetValue<decimal?>("buyunitminbuyqty"),
                                        SaleUnitMinBuyQty = dynObj.GetValue<decimal?>("saleunitminbuyqty"),
                                        StockUnitMinBuyQty = dynObj.GetValue<decimal?>("stockunitminbuyqty"),
                                        MinBuyQty = dynObj.GetValue<decimal?>("minbuyqty"),
                                        UID = dynObj.GetValue<int>("uid"),
                                        MUID = dynObj.GetValue<int>("muid"),
                                        SubcontractPrice= dynObj.GetValue<decimal?>("subcontractprice")
                                    }
                                }

                             );
                        }
                    }

                }

                catch (Exception ex)
                {
                    // Errors are not rethrown. The caller sees only the rows added before the
                    // failure, possibly none.
                    string errorid = Logger.Error(ex);
                    // The second entry links a readable message to the error ID returned by the
                    // first.
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                }
            }

            return result;
        }


        /// <summary>
        /// 自制清单
        /// </summary>
        /// <param name="isadjust"></param>
        /// <param name="configInput"></param>
        /// <param name="baseinfos"></param>
        /// <param name="infos"></param>
        /// <returns></returns>
        private List<MRPSelfMadeEntity> GenerateSelfMade(bool isadjust, MRPCostingConfig configInput, List<MRPAdjustBOMEntity> baseinfos, List<MRPAdjustBOMEntity> infos)
        {
            // One in-house suggestion per input row, in input order.
            var result = new List<MRPSelfMadeEntity>();

            foreach (var row in infos)
            {
                int upmaterialpid = 0; string upmaterialfullname = string.Empty; string upmaterialusercode = string.Empty;
                // The top-product fields start as the row's own. A level-0 row keeps them, because
                // the walk below does not run for it.
                int pid = row.PID; string fullname = row.FullName; string usercode = row.UserCode;
                // The direct parent is the row one level up, with this row's ParDetailID, in the
                // same BOMType. With no match, the upper-material fields stay 0 and empty.
                var namdto = baseinfos.Where(i => i.BOMType == row.BOMType && i.DetailID == row.ParDetailID && i.Level == row.Level - 1).FirstOrDefault();
                // ParDetailID, Level and BOMType must all match, so a row with the same DetailID
                // in another BOM type is not taken as the parent.
                if (namdto != null)
                {
                    upmaterialpid = namdto.PID; upmaterialfullname = namdto.FullName; upmaterialusercode = namdto.UserCode;
                }

                // Cursor for the walk: each level found replaces it with that row's own
                // ParDetailID.
                var parentDetailID = row.ParDetailID;

                // Walks up level by level to the top-level row, so PID, FullName and UserCode name
                // the top product while MaterialPID names this row. If a level has no matching
                // row, the walk moves to the next level with the same parentDetailID. If level 0
                // is never found, the row's own PID is used.
                for (var i = row.Level - 1; i >= 0; i--)
                {

                    // Example: a level-2 row with ParDetailID 20 finds the level-1 row with
                    // DetailID 20. That row's ParDetailID 10 then finds the level-0 row with
                    // DetailID 10, whose PID becomes the suggestion's PID.
                    var prerow = baseinfos.Where(n => n.BOMType == row.BOMType && n.DetailID == parentDetailID && n.Level == i).FirstOrDefault();
                    if (prerow != null)
                    {
                        if (i == 0)
                        {
                            // Only a level-0 match sets the top product and ends the walk.
                            pid = prerow.PID;
                            fullname = prerow.FullName;
                            usercode = prerow.UserCode;
                            break;
                        }
                        else
                        {
                            // At an intermediate level only the cursor moves, and that level's
                            // names are not used.
                            parentDetailID = prerow.ParDetailID;
                        }
                    }
                }



                // Qty clamps negative demand to 0 while RequireQty keeps the raw value, so
                // RequireQty -3 shows as Qty 0 with RequireQty -3. RequireDate is
                // ComputeBillRequireDate with its time dropped, by formatting it as a date string
                // and parsing it back. The start and end dates below use row.RequireDate instead,
                // a different field. Unit and UID come from the row, the warehouse from PtypeInfo.
                var infodto = new MRPSelfMadeEntity
                {
                    UpMaterialPID = upmaterialpid,
                    UpMaterialFullName = upmaterialfullname,
                    UpMaterialUserCode = upmaterialusercode,
                    MaterialPID = row.PID,
                    MaterialFullName = row.FullName,
                    MaterialUserCode = row.UserCode,
                    ItemID = row.ItemID,
                    ItemName = row.ItemName,
                    PID = pid,
                    FullName = fullname,
                    UserCode = usercode,
                    BOMID = row.BOMID,
                    BOMType = row.BOMType,
                    AccountQty = row.AccountQty,
                    WorkShopQty = row.WorkShopQty,
                    SubcontractQty = row.SubcontractQty,
                    RequireQty = row.RequireQty,
                    Qty = row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero,
                    RequireDate = System.Convert.ToDateTime(row.ComputeBillRequireDate.ToString("yyyy-MM-dd")),//仅公历
                    WID = row.PtypeInfo.WID,
                    WFullName = row.PtypeInfo.WFullName,
                    WUserCode = row.PtypeInfo.WUserCode,
                    UID = row.UID,
                    Unit = row.Unit,
                    ReachQty = null,
                    ReachBillCode = string.Empty,
                    IsAdjust = isadjust,
                    FromBillnumberID = row.FromBillnumberID,
                    FromBillType = row.FromBillType,
                    FromBillID = row.FromBillID,
                    FromBillCode = row.FromBillCode,
                    Level = row.Level,
                    ParDetailID = row.ParDetailID,
                    DetailID = row.DetailID,

                    BuyUnitID = row.PtypeInfo.BuyUnitID,
                    SaleUnitID = row.PtypeInfo.SaleUnitID,
                    StockUnitID = row.PtypeInfo.StockUnitID,
                    BuyUnitRate = row.PtypeInfo.BuyUnitRate,
                    SaleUnitRate = row.PtypeInfo.SaleUnitRate,
                    StockUnitRate = row.PtypeInfo.StockUnitRate,
                    BuyUnitMinBuyQty =  row.PtypeInfo.BuyUnitMinBuyQty,
                    SaleUnitMinBuyQty =row.PtypeInfo.SaleUnitMinBuyQty,
                    StockUnitMinBuyQty = row.PtypeInfo.StockUnitMinBuyQty,
                 

                    


                };
                // Start and end dates are set only when RequireDate is later than mintime.
                // Otherwise both keep the entity's defaults.
                if (row.RequireDate > Convert.ToDateTime(mintime))
                {
                    // The end date is the working day from the calendar for RequireDate. The start
                    // is counted back from there by the production period, and a missing period
                    // counts as 0.
                    infodto.StartDate = GetBuyDate(GetWorkDay(row.RequireDate), row.PtypeInfo.ProductionPeriod ?? 0);
                    // GetWorkDay is called a second time with the same date, so each dated
                    // in-house row costs three database calls.
                    infodto.EndDate = GetWorkDay(row.RequireDate);
                }
                result.Add(infodto);
            }

            return result;

        }

        /// <summary>
        /// 委外清单
        /// </summary>
        /// <param name="isadjust"></param>
        /// <param name="configInput"></param>
        /// <param name="baseinfos"></param>
        /// <param name="infos"></param>
        /// <returns></returns>
        private List<MRPSubcontractEntity> GenerateSubcontract(bool isadjust, MRPCostingConfig configInput, List<MRPAdjustBOMEntity> baseinfos, List<MRPAdjustBOMEntity> infos)
        {
            // One outsourced suggestion per input row, in input order.
            var result = new List<MRPSubcontractEntity>();

            foreach (var row in infos)
            {
                int upmaterialpid = 0; string upmaterialfullname = string.Empty; string upmaterialusercode = string.Empty;
                // The parent lookup is the same as in GenerateSelfMade, but there is no walk to
                // the top product: PID, FullName and UserCode here name the row's own material.
                var namdto = baseinfos.Where(i => i.BOMType == row.BOMType && i.DetailID == row.ParDetailID && i.Level == row.Level - 1).FirstOrDefault();
                if (namdto != null)
                {
                    upmaterialpid = namdto.PID; upmaterialfullname = namdto.FullName; upmaterialusercode = namdto.UserCode;
                }

                // Price and NPrice take the row's SubcontractPrice only when it is above 0,
                // otherwise null. Total and NTotal multiply that price by demand clamped at 0 and
                // pass the product through ToTotal. Example: price 2.5 and RequireQty 4 give 10
                // before ToTotal, and RequireQty -1 gives 0. Tax repeats the Gridtype rule from
                // CombineSuggestions, so it equals the row's PtypeInfo.SubcontractTax whenever the
                // lookup filled it.
                var infodto = new MRPSubcontractEntity
                {
                    ItemID = row.ItemID,
                    ItemName = row.ItemName,
                    UpMaterialPID = upmaterialpid,
                    UpMaterialFullName = upmaterialfullname,
                    UpMaterialUserCode = upmaterialusercode,
                    PID = row.PID,
                    FullName = row.FullName,
                    UserCode = row.UserCode,
                    BOMID = row.BOMID,
                    BOMType = row.BOMType,
                    AccountQty = row.AccountQty,
                    WorkShopQty = row.WorkShopQty,
                    SubcontractQty = row.SubcontractQty,
                    RequireQty = row.RequireQty,
                    Qty = row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero,
                    Price = row.SubcontractPrice > decimal.Zero ? row.SubcontractPrice : null,
                    NPrice = row.SubcontractPrice > decimal.Zero ? row.SubcontractPrice : null,
                    Total = row.SubcontractPrice > decimal.Zero ? (row.SubcontractPrice * (row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero)).ToTotal() : null,
                    NTotal= row.SubcontractPrice > decimal.Zero ? (row.SubcontractPrice * (row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero)).ToTotal() : null,
                    CID = row.PtypeInfo.CID,
                    Tax = configInput.Gridtype == 1 || configInput.Gridtype == 4 ? row.PtypeInfo.SubcontractTax ?? configInput.DefaultTaxRate : 0,
                    RequireDate = System.Convert.ToDateTime(row.ComputeBillRequireDate.ToString("yyyy-MM-dd")),//date
                    WorkBID = row.PtypeInfo.WorkBID,
                    WorkBFullName = row.PtypeInfo.WorkBFullName,
                    WorkBUserCode = row.PtypeInfo.WorkBUserCode,
                    UID = row.UID,
                    Unit = row.Unit,
                    ReachQty = null,
                    ReachBillCode = string.Empty,
                    IsAdjust = isadjust,
                    FromBillnumberID = row.FromBillnumberID,
                    FromBillType = row.FromBillType,
                    FromBillID = row.FromBillID,
                    FromBillCode = row.FromBillCode,
                    Level = row.Level,
                    ParDetailID = row.ParDetailID,
                    DetailID = row.DetailID,
                    BuyUnitID = row.PtypeInfo.BuyUnitID,
                    SaleUnitID = row.PtypeInfo.SaleUnitID,
                    StockUnitID = row.PtypeInfo.StockUnitID,
                    BuyUnitRate = row.PtypeInfo.BuyUnitRate,
                    SaleUnitRate = row.PtypeInfo.SaleUnitRate,
                    StockUnitRate = row.PtypeInfo.StockUnitRate,
                    BuyUnitMinBuyQty = row.PtypeInfo.BuyUnitMinBuyQty,
                    SaleUnitMinBuyQty = row.PtypeInfo.SaleUnitMinBuyQty,
                    StockUnitMinBuyQty = row.PtypeInfo.StockUnitMinBuyQty,


                };

                
                // Dating depends on row.RequireDate, not on the formatted RequireDate assigned
                // above.
                if (row.RequireDate > Convert.ToDateTime(mintime))
                {
                    // Same dating as in-house production, but with the outsourcing period.
                    infodto.StartDate = GetBuyDate(GetWorkDay(row.RequireDate), row.PtypeInfo.SubcontractPeriod ?? 0);
                    // GetWorkDay runs twice plus one GetBuyDate, three database calls per dated
                    // outsourced row.
                    infodto.EndDate = GetWorkDay(row.RequireDate);
                }
                result.Add(infodto);
            }

            return result;

        }

        /// <summary>
        /// 采购清单
        /// </summary>
        /// <param name="isadjust"></param>
        /// <param name="configInput"></param>
        /// <param name="baseinfos"></param>
        /// <param name="infos"></param>
        /// <returns></returns>
        private List<MRPBuyEntity> GenerateBuy(bool isadjust, MRPCostingConfig configInput, List<MRPAdjustBOMEntity> baseinfos, List<MRPAdjustBOMEntity> infos)
        {
            // One purchase suggestion per input row, in input order.
            var result = new List<MRPBuyEntity>();

            foreach (var row in infos)
            {
                
                // All price fields start as null, so purchase suggestions carry no price. The
                // second unit (MUID, MUnit) is the row's own unit with rate 1, so for a unit text
                // u, MUnitMsg reads "1u=1u". A negative DealBID becomes 0. Tax and discount follow
                // the Gridtype rules used when PtypeInfo was filled: tax for types 1 and 4,
                // discount for 2 and 4, otherwise tax 0 and discount 1.
                var infodto = new MRPBuyEntity
                {
                    ItemID = row.ItemID,
                    ItemName = row.ItemName,
                    PID = row.PID,
                    FullName = row.FullName,
                    UserCode = row.UserCode,
                    BOMID = row.BOMID,
                    BOMType = row.BOMType,

                    AccountQty = row.AccountQty,
                    WorkShopQty = row.WorkShopQty,
                    SubcontractQty = row.SubcontractQty,
                    RequireMQty = row.RequireQty,
                    RequireQty = row.RequireQty,

                    Qty = row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero,
                    MQty = row.RequireQty > decimal.Zero ? row.RequireQty : decimal.Zero,

                    Price =null,
                    NPrice = null,
                    MPrice =null,
                    NMPrice = null,
                    Total =null,
                    NTotal =null,
                    DiscountPrice = null,
                    NDiscountPrice = null,
                    NMDiscountPrice = null,
                    TaxPrice = null,
                    NTaxPrice =null,
                    NMTaxPrice =null,

                    CID = row.PtypeInfo.CID,
                    Tax = configInput.Gridtype == 1 || configInput.Gridtype == 4 ? row.PtypeInfo.BuyTax ?? configInput.DefaultTaxRate : 0,
                    Discount = configInput.Gridtype == 2 || configInput.Gridtype == 4 ? row.PtypeInfo.Discount ?? configInput.ZekouValue : 1,
                    
                    RequireDate = System.Convert.ToDateTime(row.ComputeBillRequireDate.ToString("yyyy-MM-dd")),//date
                    KID = row.PtypeInfo.KID,
                    KFullName = row.PtypeInfo.KFullName,
                    KUserCode = row.PtypeInfo.KUserCode,
                    BID = row.PtypeInfo.DealBID < 0 ? 0 : row.PtypeInfo.DealBID,
                    BFullName = row.PtypeInfo.DealBFullName,
                    BUserCode = row.PtypeInfo.DealBUserCode,
                    UID = row.UID,
                    MUID = row.UID,
                    MUnitRate = 1,
                    MUnitMsg = "1" + row.Unit + "=1" + row.Unit,
                    Unit = row.Unit,//单位，对应时单位，有转换率时为建议量单位
                    MUnit = row.Unit,//单位，对应时单位，有转换率时为建议量单位
                    ReachQty = null,
                    ReachBillCode = string.Empty,
                    IsAdjust = isadjust,

                    FromBillnumberID=row.FromBillnumberID,
                    FromBillType = row.FromBillType,
                    FromBillID = row.FromBillID,
                    FromBillCode = row.FromBillCode,
                    Level = row.Level,
                    ParDetailID = row.ParDetailID,
                    DetailID = row.DetailID,
                    BuyUnitID = row.PtypeInfo.BuyUnitID,
                    SaleUnitID = row.PtypeInfo.SaleUnitID,
                    StockUnitID = row.PtypeInfo.StockUnitID,
                    BuyUnitRate = row.PtypeInfo.BuyUnitRate,
                    SaleUnitRate = row.PtypeInfo.SaleUnitRate,
                    StockUnitRate = row.PtypeInfo.StockUnitRate,
                    BuyUnitMinBuyQty = row.PtypeInfo.BuyUnitMinBuyQty,
                    SaleUnitMinBuyQty = row.PtypeInfo.SaleUnitMinBuyQty,
                    StockUnitMinBuyQty = row.PtypeInfo.StockUnitMinBuyQty,
                    MinBuyQty=row.PtypeInfo.MinBuyQty,

                };
                
                // Purchases get only a start date, counted back by the buying period. EndDate is
                // never set here.
                if (row.RequireDate > Convert.ToDateTime(mintime))
                {
                    // GetWorkDay and GetBuyDate run once each here, two database calls per dated
                    // purchase row.
                    infodto.StartDate = GetBuyDate(GetWorkDay(row.RequireDate), row.PtypeInfo.BuyPeriod ?? 0);
                }
                result.Add(infodto);
            }

            return result;

        }

       

        /// <summary>
        /// 获得采购日期
        /// </summary>
        /// <param name="startdate"></param>
        /// <param name="buyPeriod"></param>
        /// <returns></returns>
        private DateTime GetBuyDate(DateTime startdate, int? buyPeriod)
        {
            // Falls back to the date passed in when the procedure fails.
            DateTime result = startdate;
            // GetBuyDate and GetWorkDay each open a connection, so every dated suggestion makes
            // several database round trips.
            using (var cmd = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    var dataParameters = new SqlDbParameters();

                    dataParameters.Add("@startDate", startdate);
                    // Every caller in this class passes a non-null period, replacing a missing one
                    // with 0 before the call.
                    dataParameters.Add("@buyPeriod", buyPeriod);
                    // The result date comes back through this output parameter of the stored
                    // procedure.
                    dataParameters.Add("@requireDate", 0, DbType.DateTime, ParameterDirection.Output);


                    // Runs as a stored procedure with no result set. Only the output parameter is
                    // read afterwards.
                    cmd.ExecuteNonQueryProcedure(
                    "GP_MRP_GetBuyDate",
                    dataParameters
                    );
                    // The procedure, not this code, decides how the period is applied to the start
                    // date.
                    DateTime dm = dataParameters.Get<DateTime>("@requireDate");
                    result = dm;
                }

                catch (Exception ex)
                {
                    string errorid = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                }
            }

            return result;
        }

        /// <summary>
        /// 获取工作日
        /// </summary>
        /// <param name="requiredate"></param>
        /// <returns></returns>
        private DateTime GetWorkDay(DateTime requiredate)
        {
            // Returned unchanged if the query returns no row or throws.
            DateTime result = requiredate;
            using (var cmd = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    var dataParameters = new SqlDbParameters();

                    dataParameters.Add("@requiredate", requiredate);


                    // A scalar database function maps the date onto the working calendar.
                    var row = cmd.SelectFirstRow(
                    "SELECT dbo.F_MRP_GetWorkDay(@requiredate) AS requiredate",

                    dataParameters
                    );

                    // A null row keeps the input date.
                    if (row != null)
                    {

                        result = row.GetValue<DateTime>("requiredate");
                    }
                }

                catch (Exception ex)
                {
                    // Same two-step logging as the other queries. The error is not rethrown, and
                    // the input date is returned.
                    string errorid = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                }
            }

            return result;
        }


    }
}
