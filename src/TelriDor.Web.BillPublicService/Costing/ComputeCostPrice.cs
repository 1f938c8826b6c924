/*
 * Assigns a cost price, a cost total and a source label to one bill line per call, and mirrors
 * them into a caller-owned list of stock movement rows. DealCostPrice chooses by bill type and
 * direction. It either reuses the cost of a linked earlier row in that list or calls GetCostPrice,
 * which walks a '|'-separated strategy of preset prices, a nearby price and zero. The nearby
 * search scans the shared list first and falls back to stored procedures, with -1 meaning nothing
 * was found. Workshop and subcontract variants key on WID or DealBID instead of KID. Because
 * results are written back, the order in which the caller costs lines decides what later lookups
 * can see.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Costing
{
    /// <summary>
    /// Computes cost prices for bill lines. It reuses the cost of a linked sale or purchase for
    /// returns when configured to, and otherwise walks a configurable fallback list that ends at
    /// zero. Results are written back into the shared in-memory movement list.
    /// </summary>
    public class ComputeCostPrice
    {
        #region fields
        private readonly IUserIdentifier _userIdentifier;
        /// <summary>
        /// Supplies the CostPriceSaleBack and CostPriceBuyBack switches. DealCostPrice asks for
        /// them afresh on every call and keeps no copy between lines.
        /// </summary>
        private readonly ICostingConfig _config;
        private readonly IDbContextFactory _dbfactory;

        //依赖项都是要构造注入的，除了logger，因为获取唯一一个logger依赖并不容易，所以用属性注入
        private ILogger Logger { get; set; } = NullLogger.Instance;

        #endregion

        #region ctor

        /// <summary>
        /// The logger is not among these parameters. It is set through the Logger property and
        /// defaults to NullLogger.
        /// </summary>
        public ComputeCostPrice(ICostingConfig config, IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            // No argument is checked for null here. A null config only surfaces once a SALEBACK,
            // RetailBackBill, BUYBACK or exchange line reaches one of the switch checks in
            // DealCostPrice.
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            _config = config;
        }

        #endregion

        /// <summary>
        /// Sets CostPrice, CostPriceSource and CostTotal on one bill line according to its BillType
        /// and direction. It then copies the result onto every matching row of inoutstockInfos.
        /// That way, later lines costed from the same list can use this line as a nearby price.
        /// </summary>
        public void DealCostPrice(IDbContext conn, int sid, BillDetailEntity billList, IniDataEntity IniData, PTypePriceEntity ptypeinfos, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string costingOption, string exceptioncostingstrategy, List<OriginalIniDataEntity> originalIniData)
        {
            // GetCostPrice always overwrites this through ref. Every entry that yields a usable
            // price sets its own label, and the final fallback sets "取0". The empty start value
            // therefore never reaches a line on any path that calls the walk.
            string costpricesource = string.Empty;
            // Starts true and turns false only when a linked row is found in inoutstockInfos. Only
            // one branch below runs per call, so the flag never carries a result from one branch
            // into another.
            bool isCostingByPassAssociatedFromSaleOrRetail = true;
            var detail = billList;
            // These bill types, some of them only on their inbound side, always go through the
            // fallback walk in GetCostPrice and never reuse a linked bill's cost.
            if (detail.BillType == (int)BillType.CHANGE_PRICE_VCHTYPE && detail.InOrOut || detail.BillType == (int)BillType.LOSE_VCHTYPE || (detail.BillType == (int)BillType.ALLOT_VCHTYPE && detail.InOrOut) || (detail.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && detail.InOrOut) || detail.BillType == (int)BillType.OTHEROUTBILL_VCHTYPE || (detail.BillType == (int)BillType.PACKET_VCHTYPE && detail.InOrOut) || detail.BillType == (int)BillType.RETAILSALE_VCHTYPE || detail.BillType == (int)BillType.SALE_VCHTYPE || detail.BillType == (int)BillType.QP_CENTCHANGE_VCHTYPE || (detail.BillType == (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE && detail.InOrOut) || (detail.BillType == (int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE && detail.InOrOut))
            {
                // Example: with strategy "recprice|nearbyprice" and a RecPrice above zero, the
                // walk stops at the first entry, and the line gets RecPrice with the recprice
                // label. Only a RecPrice of zero or less sends it on to the nearby search.
                detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                detail.CostPriceSource = costpricesource;
                // CostTotal is computed from the unrounded price, and only afterwards is CostPrice
                // rounded with ToPrice. The stored total can therefore differ from the rounded
                // price times Qty. Swapping these two lines would change the totals.
                detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                detail.CostPrice = detail.CostPrice.ToPrice();
            }
            else if (detail.BillType == (int)BillType.SALEBACK_VCHTYPE || detail.BillType == (int)BillType.RetailBackBill)
            {
                // For bill types 45 and 215, when the config option allows it and the line points
                // at an earlier bill (OldBillID > 0), the cost is taken from the linked outbound
                // row in inoutstockInfos. The link is matched on OldBillNumberID, OldBillType and
                // OldBillID. If no row matches, the fallback walk below is used instead.
                if (_config.CostPriceSaleBack() && detail.OldBillID > 0)
                {
                    // The link is resolved only from the in-memory list and no database query is
                    // made. An old bill whose rows the caller did not load therefore falls through
                    // to the walk. If several rows share these three keys, FirstOrDefault takes
                    // the first in list order. The write-back loop below also compares IsProduct,
                    // IsWorkShop and IsSubcontract; this lookup ignores those flags.
                    var inoutstockInfo = inoutstockInfos
                        .Where(item => item.BillNumberID == detail.OldBillNumberID && item.BillType == detail.OldBillType && item.ID == detail.OldBillID)
                        .FirstOrDefault();
                    if (inoutstockInfo != null)
                    {
                        isCostingByPassAssociatedFromSaleOrRetail = false;
                        // The linked sale row's CostPrice is reused here, whereas the
                        // purchase-return branches reuse DiscountPrice.
                        detail.CostPrice = inoutstockInfo.CostPrice;
                        // The label is written straight onto detail rather than into
                        // costpricesource, so the local variable stays empty on this path and is
                        // not read afterwards.
                        detail.CostPriceSource = "关联销售/零售出库单成本";
                    }
                }
                // The flag is still true when the config is off, when there is no old bill, or
                // when the linked row was not found. Any of these sends the line to the fallback
                // walk.
                if (isCostingByPassAssociatedFromSaleOrRetail)
                {
                    // Reached with costpricesource still empty, so the label stored on the line is
                    // exactly what the walk set.
                    detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                    detail.CostPriceSource = costpricesource;
                }
                // Both the linked path and the walked path end here. A linked CostPrice enters the
                // total as it was stored on the linked row, before this branch applies ToPrice.
                // For example, a linked 2.5 with Qty 4 passes 10 to ToTotal.
                detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                detail.CostPrice = detail.CostPrice.ToPrice();
            }
            else if (detail.BillType == (int)BillType.BUYBACK_VCHTYPE)
            {
                // For bill type 6, the lookup and the fallback walk both sit inside this config
                // check. When CostPriceBuyBack is off or OldBillID is 0 or less, CostPrice keeps
                // the value the line arrived with, and is only totalled and rounded below.
                if (_config.CostPriceBuyBack() && detail.OldBillID > 0)
                {
                    // This is the same three-key lookup as in the sale-back branch. It has the
                    // same first-in-list-order choice and makes no database query.
                    var inoutstockInfo = inoutstockInfos
                        .Where(item => item.BillNumberID == detail.OldBillNumberID && item.BillType == detail.OldBillType && item.ID == detail.OldBillID)
                        .FirstOrDefault();
                    if (inoutstockInfo != null)
                    {
                        isCostingByPassAssociatedFromSaleOrRetail = false;
                        // A purchase-linked return takes the linked row's DiscountPrice as its
                        // cost.
                        detail.CostPrice = inoutstockInfo.DiscountPrice;
                        detail.CostPriceSource = "关联采购入库单成本";
                    }
                    // Unlike the sale-back branch, this walk sits inside the config check. A
                    // missing linked row leads to the walk only when the switch is on and
                    // OldBillID is positive.
                    if (isCostingByPassAssociatedFromSaleOrRetail)
                    {
                        detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                        detail.CostPriceSource = costpricesource;
                    }

                }
                // Runs for every BUYBACK line. Even when the switch is off, the incoming CostTotal
                // is replaced by the incoming CostPrice times Qty. For example, an arriving price
                // of 3 with Qty 5 gives a total built from 15.
                detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                detail.CostPrice = detail.CostPrice.ToPrice();
            }
            else if (detail.BillType == (int)BillType.SALEGOODS_EXCHANGE_VCHTYPE)
            {
                // For bill type 160, the inbound side always uses the fallback walk. The outbound
                // side follows the same linked-sale rule as types 45 and 215.
                if (detail.InOrOut)
                {
                    // The inbound side of a sale exchange never looks for a linked bill, whatever
                    // the switches say, and is totalled and rounded right here.
                    detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                    detail.CostPriceSource = costpricesource;
                    detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                    detail.CostPrice = detail.CostPrice.ToPrice();
                }
                else
                {
                    // The outbound side checks the sale switch, CostPriceSaleBack, and a found row
                    // supplies its CostPrice, not its DiscountPrice, just as for SALEBACK lines.
                    if (_config.CostPriceSaleBack() && detail.OldBillID > 0)
                    {
                        var inoutstockInfo = inoutstockInfos
                            .Where(item => item.BillNumberID == detail.OldBillNumberID && item.BillType == detail.OldBillType && item.ID == detail.OldBillID)
                            .FirstOrDefault();
                        if (inoutstockInfo != null)
                        {
                            isCostingByPassAssociatedFromSaleOrRetail = false;
                            detail.CostPrice = inoutstockInfo.CostPrice;
                            detail.CostPriceSource = "关联销售/零售出库单成本";
                        }
                        if (isCostingByPassAssociatedFromSaleOrRetail)
                        {
                            detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                            detail.CostPriceSource = costpricesource;
                        }
                    }
                    else
                    {
                        // This path covers the switch being off or no old bill being set, and it
                        // goes straight to the walk. For each case the net outcome matches the
                        // SALEBACK branch, even though the nesting here is different.
                        detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                        detail.CostPriceSource = costpricesource;
                    }
                    // Only the outbound side is totalled at this point; the inbound side was
                    // totalled inside its own branch above.
                    detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                    detail.CostPrice = detail.CostPrice.ToPrice();
                }
            }
            else if (detail.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE)
            {
                // For bill type 161, only the inbound side with CostPriceBuyBack on and OldBillID
                // > 0 is costed here. Every other case of 161 leaves CostPrice and CostTotal
                // exactly as they came in.
                if (detail.InOrOut)
                {
                    // Uses the purchase switch, CostPriceBuyBack, and a found row supplies its
                    // DiscountPrice, as in the BUYBACK branch.
                    if (_config.CostPriceBuyBack() && detail.OldBillID > 0)
                    {
                        var inoutstockInfo = inoutstockInfos
                            .Where(item => item.BillNumberID == detail.OldBillNumberID && item.BillType == detail.OldBillType && item.ID == detail.OldBillID)
                            .FirstOrDefault();
                        if (inoutstockInfo != null)
                        {
                            isCostingByPassAssociatedFromSaleOrRetail = false;
                            detail.CostPrice = inoutstockInfo.DiscountPrice;
                            detail.CostPriceSource = "关联采购入库单成本";
                        }
                        if (isCostingByPassAssociatedFromSaleOrRetail)
                        {
                            detail.CostPrice = GetCostPrice(conn, detail.BillNumberID, detail.ID, detail.BillType, detail.BillTime, detail.PostTime, sid, detail.PID, detail.KID, detail.InOrOut, IniData, ptypeinfos, inoutstockInfos, nearByCostPriceAfter, ref costpricesource, costingOption, exceptioncostingstrategy, originalIniData);
                            detail.CostPriceSource = costpricesource;
                        }
                        detail.CostTotal = (detail.CostPrice * detail.Qty).ToTotal();
                        detail.CostPrice = detail.CostPrice.ToPrice();
                    }
                }
            }
            // Every row with the same bill number, bill type, line ID and the three flags
            // IsProduct, IsWorkShop and IsSubcontract is overwritten, duplicates included. Bill
            // types handled by no branch above still have their incoming values copied across.
            foreach (var item in inoutstockInfos)
            {
                // All six keys must agree. Written rows become candidates for later nearby
                // searches only if their BillType passes the candidate filter in
                // GetNearByCostPrice, for example PRICE_ALLOT_VCHTYPE with a positive Qty. If no
                // row matches, the list is left unchanged and later searches cannot see this
                // line's new cost. The line object still carries it.
                if (item.BillNumberID == detail.BillNumberID && item.BillType == detail.BillType && item.ID == detail.ID && item.IsProduct == detail.IsProduct && item.IsWorkShop == detail.IsWorkShop && item.IsSubcontract == detail.IsSubcontract)
                {
                    // The row receives the line's already-rounded CostPrice together with a total
                    // that was computed from the unrounded price.
                    item.CostPrice = detail.CostPrice;
                    item.CostTotal = detail.CostTotal;
                    item.CostPriceSource = detail.CostPriceSource;
                    // detail and billList are the same reference, so these assignments repeat
                    // values that are already set.
                    billList.CostPrice = detail.CostPrice;
                    billList.CostTotal = detail.CostTotal;
                    billList.CostPriceSource = detail.CostPriceSource;
                }
            }
        }

        /// <summary>
        /// Calls GP_Costing_GetNearByPrice_After with the bill's number, type, line ID, both times,
        /// SID, PID and KID. It returns the output price when the procedure's return value is 0,
        /// and -1 otherwise. GetNearByCostPrice uses it as the database step for the direction in
        /// which its in-memory query takes times at or after the given one.
        /// </summary>
        public decimal GetNearByCostPriceFromDataBase_After(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int kid)
        {
            // -1 marks "no price" and stays distinct from a genuine price of 0, which the callers
            // accept as found.
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            parameters.Add("@intKID", kid);

            // The output parameter is declared as decimal with precision 28 and scale 8, so finer
            // fractions of the procedure's result are not kept.
            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // The return value alone decides success. On any non-zero code the output parameter is
            // never read and -1 is returned.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetNearByPrice_After", parameters, null, 999);

            // The output value is trusted only on return value 0. Otherwise the -1 sentinel
            // remains.
            if (returnValue == 0)
            {
                // Whatever the procedure writes here is passed back unchanged. GetNearByCostPrice
                // tries the other direction only on exactly -1, so any other value, 0 included,
                // ends that search.
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// This mirrors the _After version and calls GP_Costing_GetNearByPrice_Ago. It returns -1
        /// on a non-zero return value.
        /// </summary>
        public decimal GetNearByCostPriceFromDataBase_Ago(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int kid)
        {
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            parameters.Add("@intKID", kid);

            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // GetNearByCostPrice pairs this procedure with its in-memory query over times at or
            // before the given one. It tries this procedure either first or as the fallback,
            // depending on nearByCostPriceAfter.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetNearByPrice_Ago", parameters, null, 999);

            if (returnValue == 0)
            {
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// Finds the nearest cost for the same SID, KID and PID. The in-memory list is searched
        /// first, and the database only when the list has no candidate. costingOption "1" orders by
        /// BillTime; any other value orders by PostTime. When nearByCostPriceAfter is 1, later
        /// movements are tried first and earlier ones second; otherwise the order is reversed. The
        /// second direction is tried only when the first one returns -1, which is also what this
        /// method returns when both fail.
        /// </summary>
        public decimal GetNearByCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int kid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string costingOption)
        {
            // Stays -1 only when every list query and every procedure call on the chosen path
            // comes up empty or fails.
            decimal nearByCostPrice = -1;
            // Any value other than exactly "1", including null or an empty string, selects the
            // PostTime branch further down.
            if (costingOption == "1")
            {
                // Any nearByCostPriceAfter other than 1, such as 0 or 2, takes the earlier-first
                // order in the else branch.
                if (nearByCostPriceAfter == 1)
                {
                    // Example: a line at BillTime 10:00 faces qualifying rows at 09:00 (price 12),
                    // 11:00 (price 13.5) and 12:00 (price 14), plus a 10:00 row of its own bill
                    // and type. The own-bill row is excluded, and ascending order puts 11:00
                    // first, so 13.5 is returned without any database call. A 10:00 row from
                    // another bill would qualify too, since the bound is inclusive.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            // These are the bill types that count as a cost source, each with its
                            // own condition. Only non-negative CostPrice is accepted. For 161, Qty
                            // must be zero or more; for 16 and 21, Qty must be positive. Type 16
                            // also requires PacketDiff to be 0, and type 705 requires IsProduct
                            // and IsNormalCost to be 1.
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.BillTime >= billtime)
                                {
                                    // Rows from the bill being costed are excluded, matched on
                                    // bill number together with bill type. A different bill type
                                    // under the same number still counts.
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    // When the list yields a candidate, the procedure is not called for this
                    // direction at all.
                    if (inoutstcokInfo != null)
                    {
                        // For type 705, the unit cost is (CostTotal + ShareFee) / Qty, rounded
                        // with ToPrice. For example, a total of 100 with a fee of 20 over a Qty of
                        // 4 gives 30.
                        if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                    }
                    else
                    {
                        // The database is asked only when the list has no candidate. A database
                        // result of 0 or more ends the search, and only -1 moves on to the other
                        // direction.
                        nearByCostPrice = GetNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                    }

                    // Only -1 triggers the opposite direction. A found price of 0 is kept as it
                    // is.
                    if (nearByCostPrice == -1)
                    {
                        // The fallback keeps the same keys and filter but takes rows at or before
                        // BillTime, latest first. In the example above with no rows after 10:00,
                        // the 09:00 row's 12 would be returned. For equal BillTime, the highest
                        // BillNumberID and then the highest ID win.
                        inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.BillTime <= billtime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                        {
                            if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                                nearByCostPrice = inoutstcokInfo.CostPrice;
                            else
                                nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                        }
                        else
                        {
                            // If this procedure also fails or returns -1, the method returns -1
                            // and GetCostPrice moves on to the next strategy entry.
                            nearByCostPrice = GetNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                        }
                    }
                }
                else
                {
                    // Earlier-first order. For a 10:00 line with qualifying rows at 08:00 and
                    // 09:30, the 09:30 row wins, even when a 10:30 row also exists.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.BillTime <= billtime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                    {
                        if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                    }
                    else
                    {
                        // Reached only when no qualifying row lies at or before BillTime. A result
                        // of 0 or more from here ends the search.
                        nearByCostPrice = GetNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                    }

                    // The later side is searched only when both the list and the earlier-side
                    // procedure produced -1. A zero from either stops the search here.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.BillTime >= billtime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                        {
                            if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                                nearByCostPrice = inoutstcokInfo.CostPrice;
                            else
                                nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                        }
                        else
                        {
                            // The last resort in this order. Its -1 becomes the method's result.
                            nearByCostPrice = GetNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                        }
                    }
                }
            }
            else
            {
                // In the PostTime branch both the filter and the ordering use PostTime instead of
                // BillTime, while the procedures still receive both times. Two rows with the same
                // BillTime but different PostTimes can therefore rank differently here than in the
                // branch above.
                if (nearByCostPriceAfter == 1)
                {
                    // Example: a line with PostTime 14:00 and qualifying rows posted at 13:00 and
                    // 15:00 gets the 15:00 row's price, whatever the BillTimes of those rows are.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.PostTime >= posttime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    // The same two pricing rules as in the BillTime branch apply to whichever row
                    // wins here.
                    if (inoutstcokInfo != null)
                    {
                        if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                    }
                    else
                    {
                        // Called only when no qualifying row was posted at or after PostTime.
                        nearByCostPrice = GetNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                    }

                    // As in the BillTime branch, only -1 moves the search to rows posted at or
                    // before PostTime.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.PostTime <= posttime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }

                            return false;
                        })
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        // Ties on PostTime are broken by the highest BillNumberID and then the
                        // highest ID.
                        if (inoutstcokInfo != null)
                        {
                            if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                                nearByCostPrice = inoutstcokInfo.CostPrice;
                            else
                                nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                        }
                        else
                        {
                            // A -1 from here is returned as the method's result.
                            nearByCostPrice = GetNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                        }
                    }
                }
                else
                {
                    // Earlier-first by PostTime: the latest row posted at or before the line's
                    // PostTime is tried before anything later.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.PostTime <= posttime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                    {
                        if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                    }
                    else
                    {
                        // Only when the list has no earlier posted row does the earlier-side
                        // procedure run.
                        nearByCostPrice = GetNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                    }

                    // Falls forward to rows posted at or after PostTime only on -1.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item =>
                        {
                            if ((item.BillType == (int)BillType.BUY_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE && item.Qty >= 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 1 && item.IsNormalCost == 1) || (item.BillType == (int)BillType.PACKET_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0 && item.PacketDiff == 0) || (item.BillType == (int)BillType.OTHERINBILLL_VCHTYPE && item.CostPrice >= 0) || (item.BillType == (int)BillType.PRICE_ALLOT_VCHTYPE && item.Qty > 0 && item.CostPrice >= 0) || (item.BillType == (int)BillType.GET_VCHTYPE && item.CostPrice >= 0))
                                if (item.SID == sid && item.KID == kid && item.PID == pid && item.PostTime >= posttime)
                                {
                                    return item.BillNumberID != billnumberid || item.BillType != billtype;
                                }
                            return false;
                        })
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        // The earliest posting at or after PostTime wins, with ties broken by the
                        // lowest BillNumberID and then the lowest ID.
                        if (inoutstcokInfo != null)
                        {
                            if (inoutstcokInfo.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
                                nearByCostPrice = inoutstcokInfo.CostPrice;
                            else
                                nearByCostPrice = ((inoutstcokInfo.CostTotal + inoutstcokInfo.ShareFee) / inoutstcokInfo.Qty).ToPrice();
                        }
                        else
                        {
                            // The final step of this order. A failure here leaves the result at
                            // -1.
                            nearByCostPrice = GetNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid);
                        }
                    }
                }
            }
            // Possible results are -1, zero or a positive price. A rebuilt
            // SELFMADE_RECEIVEBILL_VCHTYPE price has passed through ToPrice, while prices taken
            // straight from the list or a procedure are returned unrounded.
            return nearByCostPrice;
        }

        /// <summary>
        /// This is the workshop database lookup through GP_Costing_GetWorkShopNearByPrice_After,
        /// keyed by WID. It returns -1 on a non-zero return value.
        /// </summary>
        public decimal GetWorkShopNearByCostPriceFromDataBase_After(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int wid)
        {
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            // @intWID takes the slot that the store lookups fill with @intKID; every other input
            // is the same bill and time context.
            parameters.Add("@intWID", wid);

            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // Success is judged by the return value alone, as in the store lookups.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetWorkShopNearByPrice_After", parameters, null, 999);

            if (returnValue == 0)
            {
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// This is the workshop database lookup through GP_Costing_GetWorkShopNearByPrice_Ago. It
        /// returns -1 on a non-zero return value.
        /// </summary>
        public decimal GetWorkShopNearByCostPriceFromDataBase_Ago(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int wid)
        {
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            parameters.Add("@intWID", wid);

            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // GetWorkShopNearByCostPrice pairs this with its in-memory query over times at or
            // before the given one.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetWorkShopNearByPrice_Ago", parameters, null, 999);

            if (returnValue == 0)
            {
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// This is the workshop counterpart of GetNearByCostPrice. Candidates are type-712 rows
        /// with IsProduct 0, keyed by SID, WID and PID, and their CostPrice is taken directly. The
        /// ordering rules, the database fallback and the -1 sentinel all work the same way.
        /// </summary>
        public decimal GetWorkShopNearByCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int wid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string costingOption)
        {
            // Unlike the store search, this filter has no Qty, PacketDiff or IsNormalCost test and
            // no rebuilt price. A row with Qty 0 or a negative Qty still qualifies as long as its
            // CostPrice is zero or more.
            decimal nearByCostPrice = -1;
            if (costingOption == "1")
            {
                if (nearByCostPriceAfter == 1)
                {
                    // Example: for SID 1, WID 3 and PID 7, only SELFMADE_OVERFLOW_VCHTYPE rows
                    // with exactly those keys count. A row with WID 4 is ignored even if it has
                    // the same time.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.BillTime >= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);

                    // A workshop price of 0 from the list or the procedure ends the search here,
                    // just as in the store search.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.BillTime <= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);
                    }
                }
                else
                {
                    // Earlier-first: the latest overflow row at or before BillTime is preferred.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.BillTime <= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);

                    // Falls forward to rows at or after BillTime only on -1.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.BillTime >= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);
                    }
                }
            }
            else
            {
                // PostTime governs both the filter and the ordering in this branch.
                if (nearByCostPriceAfter == 1)
                {
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.PostTime >= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);

                    // Rows posted at or before PostTime are tried only after the later side
                    // produced -1.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.PostTime <= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);
                    }
                }
                else
                {
                    // Earlier-first by PostTime.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.PostTime <= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);

                    // Rows posted at or after PostTime are the last resort here.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.WID == wid && item.PID == pid && item.PostTime >= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetWorkShopNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid);
                    }
                }
            }
            // Returns -1 when every step failed. Otherwise it returns a row's CostPrice or a
            // procedure output, unrounded.
            return nearByCostPrice;
        }

        /// <summary>
        /// This is the subcontract database lookup through
        /// GP_Costing_GetSubcontractNearByPrice_After, keyed by DealBID. It returns -1 on a
        /// non-zero return value.
        /// </summary>
        public decimal GetSubcontractNearByCostPriceFromDataBase_After(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int dealbid)
        {
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            // @intDealBID takes the slot that the store lookups fill with @intKID.
            parameters.Add("@intDealBID", dealbid);

            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // The contract matches the other nearby procedures: output price on return value 0,
            // otherwise -1.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetSubcontractNearByPrice_After", parameters, null, 999);

            if (returnValue == 0)
            {
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// This is the subcontract database lookup through
        /// GP_Costing_GetSubcontractNearByPrice_Ago. It returns -1 on a non-zero return value.
        /// </summary>
        public decimal GetSubcontractNearByCostPriceFromDataBase_Ago(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int dealbid)
        {
            decimal nearByCostPrice = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", billnumberid);
            parameters.Add("@intBillType", billtype);
            parameters.Add("@intID", id);
            parameters.Add("@datBillTime", billtime);
            parameters.Add("@datPostTime", posttime);
            parameters.Add("@intSID", sid);
            parameters.Add("@intPID", pid);
            parameters.Add("@intDealBID", dealbid);

            parameters.Add("@decCostPrice", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            int returnValue = 0;
            // GetSubContractNearByCostPrice pairs this with its in-memory query over times at or
            // before the given one.
            returnValue = conn.ExecuteReturnValueProcedure("GP_Costing_GetSubcontractNearByPrice_Ago", parameters, null, 999);

            if (returnValue == 0)
            {
                nearByCostPrice = parameters.Get<decimal>("@decCostPrice");
            }

            return nearByCostPrice;
        }
        /// <summary>
        /// This is the subcontract counterpart. Candidates are type-810 rows with IsProduct 0,
        /// keyed by SID, DealBID and PID. The ordering and fallback rules match the other nearby
        /// lookups, and -1 means nothing was found.
        /// </summary>
        public decimal GetSubContractNearByCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int dealbid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string costingOption)
        {
            // SUBCONTRACT_OVERFLOW_VCHTYPE rows are matched on DealBID rather than KID or WID.
            // They need IsProduct 0 and a CostPrice of zero or more, with no Qty test.
            decimal nearByCostPrice = -1;
            if (costingOption == "1")
            {
                if (nearByCostPriceAfter == 1)
                {
                    // Example: for a line at BillTime 10:00 with DealBID 5, overflow rows for
                    // DealBID 5 at 10:00 from another bill and at 11:00 both qualify. The 10:00
                    // row wins because ordering is ascending.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.BillTime >= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);

                    // Only -1 sends the search to the earlier side. A found 0 stays.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.BillTime <= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);
                    }
                }
                else
                {
                    // Earlier-first: the latest qualifying row at or before BillTime is preferred.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.BillTime <= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.BillTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);

                    // Rows at or after BillTime are tried only when the earlier side failed.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.BillTime >= billtime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.BillTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);
                    }
                }
            }
            else
            {
                if (nearByCostPriceAfter == 1)
                {
                    // This branch uses PostTime for both the filter and the ordering.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.PostTime >= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);

                    // The earlier side by PostTime runs only on -1.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.PostTime <= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);
                    }
                }
                else
                {
                    // Earlier-first by PostTime.
                    var inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.PostTime <= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderByDescending(item => item.PostTime).ThenByDescending(item => item.BillNumberID).ThenByDescending(item => item.ID)
                        .FirstOrDefault();
                    if (inoutstcokInfo != null)
                        nearByCostPrice = inoutstcokInfo.CostPrice;
                    else
                        nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_Ago(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);

                    // The later side by PostTime is the last resort.
                    if (nearByCostPrice == -1)
                    {
                        inoutstcokInfo = inoutstockInfos
                        .Where(item => item.BillType == (int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE && item.CostPrice >= 0 && item.IsProduct == 0 && item.SID == sid && item.DealBID == dealbid && item.PID == pid && item.PostTime >= posttime && (item.BillNumberID != billnumberid || item.BillType != billtype))
                        .OrderBy(item => item.PostTime).ThenBy(item => item.BillNumberID).ThenBy(item => item.ID)
                        .FirstOrDefault();
                        if (inoutstcokInfo != null)
                            nearByCostPrice = inoutstcokInfo.CostPrice;
                        else
                            nearByCostPrice = GetSubcontractNearByCostPriceFromDataBase_After(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid);
                    }
                }
            }
            // Returns -1 when every step failed. Otherwise it returns a row's CostPrice or a
            // procedure output, unrounded.
            return nearByCostPrice;
        }

        /// <summary>
        /// Picks a cost price by walking the '|'-separated fallback list in
        /// exceptioncostingstrategy, for example "recprice|nearbyprice|selectzero". Each entry is
        /// tried in order. The walk stops at the first entry that yields a price above zero, or at
        /// "nearbyprice" when it yields zero or more. If nothing valid is found, the result is 0
        /// with source "取0". costpricesource is written through ref so the caller can store where
        /// the price came from.
        /// </summary>
        private decimal GetCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int kid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, ref string costpricesource, string costingOption, string exceptioncostingstrategy, List<OriginalIniDataEntity> originalIniData)
        {
            // Null means no strategy entry has set a price yet. It also stays null when every
            // entry is unknown.
            decimal? costprice = null;
            if (costprice == null || costprice < 0)
            {
                // An empty strategy skips the walk entirely, so the price always ends as 0 with
                // source "取0".
                if (exceptioncostingstrategy != string.Empty)
                {
                    // Split keeps empty entries and does not trim. In "recprice||nearbyprice" the
                    // empty middle entry is skipped, and " nearbyprice" with a leading space
                    // matches no case either.
                    string[] array = exceptioncostingstrategy.Split('|');
                    int i = 0;
                    bool b = true;
                    string strexceptioncostingstrategy = string.Empty;
                    // Each entry is visited at most once. A name that appears twice in the list is
                    // simply evaluated again at its second position.
                    while (b && i < array.Count())
                    {
                        strexceptioncostingstrategy = array[i];
                        // Entries that match no case change neither the price nor the source, and
                        // the walk moves on. Names are matched exactly and are case-sensitive.
                        switch (strexceptioncostingstrategy)
                        {
                            case "recprice":
                                // Preset values are taken from ptypeinfo as they are. A negative
                                // preset does not stop the walk, and if nothing later replaces it,
                                // the final check turns it into 0.
                                costprice = ptypeinfo.RecPrice;
                                costpricesource = "最近进价";
                                break;
                            case "refercostprice":
                                costprice = ptypeinfo.ReferCostPrice;
                                costpricesource = "参考成本";
                                break;
                            case "prebuyprice1":
                                costprice = ptypeinfo.PrePrice1;
                                costpricesource = "预设进价1";
                                break;
                            case "prebuyprice2":
                                costprice = ptypeinfo.PrePrice2;
                                costpricesource = "预设进价2";
                                break;
                            case "prebuyprice3":
                                costprice = ptypeinfo.PrePrice3;
                                costpricesource = "预设进价3";
                                break;
                            case "prebuyprice4":
                                costprice = ptypeinfo.PrePrice4;
                                costpricesource = "预设进价4";
                                break;
                            case "prebuyprice5":
                                costprice = ptypeinfo.PrePrice5;
                                costpricesource = "预设进价5";
                                break;
                            case "nearbyprice":
                                // GetNearByCostPrice returns -1 when neither the in-memory list
                                // nor the database gives a price. In that case costpricesource is
                                // not touched here, so it still holds whatever the previous entry
                                // set.
                                costprice = GetNearByCostPrice(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, kid, inorout, IniData, ptypeinfo, inoutstockInfos, nearByCostPriceAfter, costingOption);
                                // Only a result of 0 or more relabels the source. A -1 leaves
                                // costprice at -1, which the stop rule below rejects, so the walk
                                // continues.
                                if (costprice != null && costprice >= 0)
                                {
                                    costpricesource = "附近进价";
                                }
                                break;
                            case "selectzero":
                                // Setting 0 does not stop the walk: "selectzero|recprice" with
                                // RecPrice 5 returns 5 with the recprice label. As the last entry,
                                // it turns a trailing negative value into 0 labelled "取0".
                                costprice = 0;
                                costpricesource = "取0";
                                break;
                        }
                        i++;
                        // This is the stop rule. Only a nearby price may end the walk at exactly
                        // 0. A preset or reference price of 0, or "selectzero", lets the walk go
                        // on, so a later entry can still replace it. For "recprice|prebuyprice1"
                        // with RecPrice 0 and PrePrice1 12.5, the result is 12.5.
                        if (costprice > 0 || (costprice >= 0 && strexceptioncostingstrategy == "nearbyprice"))
                        {
                            // Stopping here keeps costpricesource paired with the value that
                            // stopped the walk, since no later entry runs.
                            b = false;
                        }
                    }
                }
            }
            
            // This covers an empty strategy, a list of unknown entries, and a walk whose last
            // value was negative or missing. All of these end as 0 with source "取0", so callers
            // never receive a negative or null cost.
            if(costprice == null || costprice < 0)
            {
                //异常计价方式都配完了也没有匹配到有效价格，成本价默认取0
                costprice = 0;
                // An exact 0 skips this block and keeps the label of the entry that set it. For
                // example, "nearbyprice|recprice" with no nearby price and RecPrice 0 returns 0
                // with the recprice label, not "取0".
                costpricesource = "取0";
            }
            // costprice is non-null and non-negative at this point, so the value chosen above is
            // what the caller receives.
            return costprice ?? 0;
        }

        /// <summary>
        /// This walks the same fallback list as GetCostPrice, but "nearbyprice" uses the workshop
        /// lookup keyed by WID. The same stop rule applies, and so does the final 0 with source
        /// "取0".
        /// </summary>
        public decimal GetWorkShopCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int wid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string exceptioncostingstrategy, ref string costpricesource, string costingOption, List<OriginalIniDataEntity> originalIniData)
        {
            // The parameter order differs from GetCostPrice. Here exceptioncostingstrategy comes
            // before ref costpricesource, and costingOption comes after it, so positional calls
            // must follow this signature.
            decimal? costprice = null;
            if (costprice == null || costprice < 0)
            {
                if (exceptioncostingstrategy != string.Empty)
                {
                    // Splitting follows the same rules as in GetCostPrice: empty or padded entries
                    // match no case.
                    string[] array = exceptioncostingstrategy.Split('|');
                    int i = 0;
                    bool b = true;
                    string strexceptioncostingstrategy = string.Empty;
                    while (b && i < array.Count())
                    {
                        strexceptioncostingstrategy = array[i];
                        switch (strexceptioncostingstrategy)
                        {
                            case "recprice":
                                costprice = ptypeinfo.RecPrice;
                                costpricesource = "最近进价";
                                break;
                            case "refercostprice":
                                costprice = ptypeinfo.ReferCostPrice;
                                costpricesource = "参考成本";
                                break;
                            case "prebuyprice1":
                                costprice = ptypeinfo.PrePrice1;
                                costpricesource = "预设进价1";
                                break;
                            case "prebuyprice2":
                                costprice = ptypeinfo.PrePrice2;
                                costpricesource = "预设进价2";
                                break;
                            case "prebuyprice3":
                                costprice = ptypeinfo.PrePrice3;
                                costpricesource = "预设进价3";
                                break;
                            case "prebuyprice4":
                                costprice = ptypeinfo.PrePrice4;
                                costpricesource = "预设进价4";
                                break;
                            case "prebuyprice5":
                                costprice = ptypeinfo.PrePrice5;
                                costpricesource = "预设进价5";
                                break;
                            case "nearbyprice":
                                // A -1 from the workshop search leaves the previous entry's label
                                // in place, as in GetCostPrice.
                                costprice = GetWorkShopNearByCostPrice(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, wid, inorout, IniData, ptypeinfo, inoutstockInfos, nearByCostPriceAfter, costingOption);
                                if (costprice != null && costprice >= 0)
                                {
                                    costpricesource = "附近进价";
                                }
                                break;
                            case "selectzero":
                                costprice = 0;
                                costpricesource = "取0";
                                break;
                        }
                        i++;
                        // The stop rule is the same as in GetCostPrice: a price above zero, or a
                        // nearby price of zero or more, ends the walk.
                        if (costprice > 0 || (costprice >= 0 && strexceptioncostingstrategy == "nearbyprice"))
                        {
                            b = false;
                        }
                    }
                }
            }
            // The same end rule applies: a null or negative result becomes 0 labelled "取0", while
            // an exact 0 keeps the label of its entry.
            if (costprice == null || costprice < 0)
            {
                //异常计价方式都配完了也没有匹配到有效价格，成本价默认取0
                costprice = 0;
                costpricesource = "取0";
            }
            return costprice ?? 0;
        }
        /// <summary>
        /// This walks the same fallback list as GetCostPrice, but "nearbyprice" uses the
        /// subcontract lookup keyed by DealBID. The stop rule and the final 0 with source "取0" are
        /// unchanged.
        /// </summary>
        public decimal GetSubcontractCostPrice(IDbContext conn, long billnumberid, long id, int billtype, DateTime billtime, DateTime posttime, int sid, int pid, int dealbid, bool inorout, IniDataEntity IniData, PTypePriceEntity ptypeinfo, List<InOutStockEntity> inoutstockInfos, int nearByCostPriceAfter, string exceptioncostingstrategy, ref string costpricesource, string costingOption, List<OriginalIniDataEntity> originalIniData)
        {
            // Same parameter order as GetWorkShopCostPrice, with dealbid in place of wid. The
            // strategy names are shared with the other walks, so one configured string drives all
            // three.
            decimal? costprice = null;
            if (costprice == null || costprice < 0)
            {
                if (exceptioncostingstrategy != string.Empty)
                {
                    string[] array = exceptioncostingstrategy.Split('|');
                    int i = 0;
                    bool b = true;
                    string strexceptioncostingstrategy = string.Empty;
                    while (b && i < array.Count())
                    {
                        strexceptioncostingstrategy = array[i];
                        switch (strexceptioncostingstrategy)
                        {
                            case "recprice":
                                costprice = ptypeinfo.RecPrice;
                                costpricesource = "最近进价";
                                break;
                            case "refercostprice":
                                costprice = ptypeinfo.ReferCostPrice;
                                costpricesource = "参考成本";
                                break;
                            case "prebuyprice1":
                                costprice = ptypeinfo.PrePrice1;
                                costpricesource = "预设进价1";
                                break;
                            case "prebuyprice2":
                                costprice = ptypeinfo.PrePrice2;
                                costpricesource = "预设进价2";
                                break;
                            case "prebuyprice3":
                                costprice = ptypeinfo.PrePrice3;
                                costpricesource = "预设进价3";
                                break;
                            case "prebuyprice4":
                                costprice = ptypeinfo.PrePrice4;
                                costpricesource = "预设进价4";
                                break;
                            case "prebuyprice5":
                                costprice = ptypeinfo.PrePrice5;
                                costpricesource = "预设进价5";
                                break;
                            case "nearbyprice":
                                // A -1 from the subcontract search leaves the previous entry's
                                // label in place, and the walk goes on.
                                costprice = GetSubContractNearByCostPrice(conn, billnumberid, id, billtype, billtime, posttime, sid, pid, dealbid, inorout, IniData, ptypeinfo, inoutstockInfos, nearByCostPriceAfter, costingOption);
                                if (costprice != null && costprice >= 0)
                                {
                                    costpricesource = "附近进价";
                                }
                                break;
                            case "selectzero":
                                costprice = 0;
                                costpricesource = "取0";
                                break;
                        }
                        i++;
                        // The stop rule is the same as in GetCostPrice: a price above zero, or a
                        // nearby price of zero or more, ends the walk.
                        if (costprice > 0 || (costprice >= 0 && strexceptioncostingstrategy == "nearbyprice"))
                        {
                            b = false;
                        }
                    }
                }
            }
            // A null or negative result becomes 0 labelled "取0", while an exact 0 keeps the label
            // of the entry that set it.
            if (costprice == null || costprice < 0)
            {
                //异常计价方式都配完了也没有匹配到有效价格，成本价默认取0
                costprice = 0;
                costpricesource = "取0";
            }
            return costprice ?? 0;
        }
    }
}
