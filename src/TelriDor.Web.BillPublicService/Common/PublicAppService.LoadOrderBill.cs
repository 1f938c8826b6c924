/*
 * Loads order bills with their detail rows, maps price-source codes to labels and back, reads
 * combination-product templates and VIP card data, and saves per-operator bill-entry defaults for
 * PublicAppService. LoadOrderBill, QueryCombinationPtypeInfo, GetBillVIPInfo and
 * SetBillPhysicalMemory each open their own connection from _dbConnectionFacotry and dispose it
 * before returning, so no transaction spans two calls. LoadOrderBill chooses its detail queries by
 * BillType. SetBillPhysicalMemory first asks GetBillPhysicalMemory whether the current operator
 * (SessionManager.EID) already has a Sys_RecordInfo row for the bill type, and then either inserts
 * or updates that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Dependency;
using Dapper;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Models;
using TelriDor.Versions;
using TelriDor.Repository;
using TelriDor.Web.Core.Billings;
using System.Data;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.Common.Dto;
namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Returns one OrderBillDto per entry in orderIDs, in input order. Each DTO has its header,
        /// its multi-account data and, depending on billType, either its plain detail rows or its
        /// combination rows plus their component rows. Every order shares the single billType
        /// argument, so a mixed list of bill types cannot be loaded in one call.
        /// </summary>
        public List<Dto.OrderBillDto> LoadOrderBill(List<Dto.OrderBillIDDto> orderIDs, BillType billType)
        {
            #region 订单主体
            // Header query for a single bill. User-defined columns UD1 to UD32 are aliased
            // BillDIY_UdN and UD33 to UD50 are aliased BillDisplay_UdN, so they bind to
            // differently named DTO properties. The user-define join matches on both BillNumberId
            // and BillType. The ISNULL calls return 0 for the two limit columns when the business
            // unit has no Bas_BType_Assist row.
            string orderSql = @"SELECT boi.BillNumberId,boi.IfMulAccount,boi.AID,boi.BID,B.FullName AS BFullName,
                                    boi.EID,E.FullName AS EFullName,boi.KID,K.FullName AS KFullName,boi.SID,S.FullName AS SFullName,
                                    boi.DealBID,dealb.FullName AS DealBName,boi.CID,C.FullName AS CFullName,boi.DID,D.FullName AS DFullName,
                                    boi.BillDate,boi.ReachDate,boi.Billcode,boi.Billtype,boi.CreateDate,boi.LastUpdateTime,
                                    boi.TotalMoney,boi.NTotalMoney,boi.TotalQty,boi.Period,boi.Comment,boi.Explain,
                                    boi.Maker,boi.Reviser,boi.Discount,boi.Tax,boi.BillStatus,boi.WayMode,boi.WayBillCode,
                                    boi.ArticlesNumber,boi.PackWay,boi.CarrierUnitID,boi.IfAudit,boi.CanAlert,boi.DelayType,
                                    boi.DelayDay,boi.DelayDate,boi.FromBillNumberID,boi.Deposit,boi.NDeposit,
                                    boi.CID,boi.Rate,boi.PrePriceNum,boi.DealBID,boi.TotalinMoney,boi.NTotalinMoney,
                                    boi.IsStop,boi.IsGoodsBillRefer,boi.IsMoneyBillRefer,boi.IsDone,
                                    boiud.BillType,
                                    boiud.UD1 as BillDIY_Ud1,
                                    boiud.UD2 as BillDIY_Ud2,
                                    boiud.UD3 as BillDIY_Ud3,
                                    boiud.UD4 as BillDIY_Ud4,
                                    boiud.UD5 as BillDIY_Ud5,
                                    boiud.UD6 as BillDIY_Ud6,
                                    boiud.UD7 as BillDIY_Ud7,
                                    boiud.UD8 as BillDIY_Ud8,
                                    boiud.UD9 as BillDIY_Ud9,
                                    boiud.UD10 as BillDIY_Ud10,
                                    boiud.UD11 as BillDIY_Ud11,
                                    boiud.UD12 as BillDIY_Ud12,
                                    boiud.UD13 as BillDIY_Ud13,
                                    boiud.UD14 as BillDIY_Ud14,
                                    boiud.UD15 as BillDIY_Ud15,
                                    boiud.UD16 as BillDIY_Ud16,
                                    boiud.UD17 as BillDIY_Ud17,
                                    boiud.UD18 as BillDIY_Ud18,
                                    boiud.UD19 as BillDIY_Ud19,
                                    boiud.UD20 as BillDIY_Ud20,
                                    boiud.UD21 as BillDIY_Ud21,
                                    boiud.UD22 as BillDIY_Ud22,
                                    boiud.UD23 as BillDIY_Ud23,
                                    boiud.UD24 as BillDIY_Ud24,
                                    boiud.UD25 as BillDIY_Ud25,
                                    boiud.UD26 as BillDIY_Ud26,
                                    boiud.UD27 as BillDIY_Ud27,
                                    boiud.UD28 as BillDIY_Ud28,
                                    boiud.UD29 as BillDIY_Ud29,
                                    boiud.UD30 as BillDIY_Ud30,
                                    boiud.UD31 as BillDIY_Ud31,
                                    boiud.UD32 as BillDIY_Ud32,
                                    boiud.UD33 as BillDisplay_Ud33,
                                    boiud.UD34 as BillDisplay_Ud34,
                                    boiud.UD35 as BillDisplay_Ud35,
                                    boiud.UD36 as BillDisplay_Ud36,
                                    boiud.UD37 as BillDisplay_Ud37,
                                    boiud.UD38 as BillDisplay_Ud38,
                                    boiud.UD39 as BillDisplay_Ud39,
                                    boiud.UD40 as BillDisplay_Ud40,
                                    boiud.UD41 as BillDisplay_Ud41,
                                    boiud.UD42 as BillDisplay_Ud42,
                                    boiud.UD43 as BillDisplay_Ud43,
                                    boiud.UD44 as BillDisplay_Ud44,
                                    boiud.UD45 as BillDisplay_Ud45,
                                    boiud.UD46 as BillDisplay_Ud46,
                                    boiud.UD47 as BillDisplay_Ud47,
                                    boiud.UD48 as BillDisplay_Ud48,
                                    boiud.UD49 as BillDisplay_Ud49,
                                    boiud.UD50 as BillDisplay_Ud50,
                                    ISNULL(g.ARlimitTime,0) AS arlimittime,
                                    ISNULL(g.PaymentLTime,0) AS paymentltime,
                                    boi.VIPID
                                FROM dbo.Bill_OrderIndex boi
                                LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
                                LEFT JOIN dbo.Bas_BType_Assist g ON boi.BID = g.BID
                                LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
                                LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
                                LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
                                LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
                                LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
                                LEFT JOIN dbo.Bill_OrderIndex_UserDefine boiud ON boi.BillNumberId = boiud.BillNumberID AND boi.Billtype = boiud.BillType
                                WHERE boi.BillNumberId = @BillNumberId AND boi.Billtype = @Billtype";
            #endregion

            #region 订单明单
            // Stays empty for every bill type except the two purchase types below, and only those
            // same two types later format and run it.
            string orderdetailsql = string.Empty;
            if (billType == BillType.BUYORDER_VCHTYPE || billType == BillType.采购退单)
            {
                // {0} is replaced with a comma-separated list of detail IDs, which limits the
                // result to the requested lines of the bill. Only UD1 to UD32 of the line-level
                // user-define table are selected, all aliased BillDIY_UdN.
                orderdetailsql = @"SELECT bob.BillNumberID,bob.BillType,bob.BillDate,bob.ID,bob.PID,p.FullName,bob.KID,K.FullName AS KFullName,
                                    bob.SID,S.FullName AS SFullName,bob.UID,bob.CargoID,p.UserCode,bob.MUID AS muid,bpu.FullName AS munit,
                                    CT.FullName AS CargoFullName,p.ItemTypeID,bob.ItemID,bpi.FullName AS ItemName,
                                    bob.Qty,bob.Price,bob.NPrice,bob.Total,bob.NTotal,bob.Discount,bob.DiscountPrice,bob.NDiscountPrice,
                                    bob.DiscountTotal,bob.NDiscountTotal,bob.Tax,bob.TaxPrice,bob.NTaxPrice,bob.TaxTotal,bob.NTaxTotal,
                                    bob.TaxMoney,bob.NTaxMoney,bob.IsBaseUnitID,bob.MQty,bob.MUnitRate,bob.MUnitMsg,bob.MPrice,
                                    bob.NMPrice,bob.MDiscountPrice,bob.NMDiscountPrice,bob.MTaxPrice,bob.NMTaxPrice,bob.FloatUID,
                                    bob.FloatUnitRate,bob.FloatUnitMsg,bob.FloatQty,bob.ReachDate,bob.ReachQty,bob.ReachFloatQty,
                                    bob.ReachDiscountTotal,bob.ReachNDiscountTotal,bob.ReachTaxTotal,bob.ReachNTaxTotal,bob.ReferQty,
                                    bob.Remarks,bob.FromBillNumberID,bob.FromBillID,bob.RequestBillNumberID,bob.RequestBillID,
                                    bob.AskBillNumberID,bob.AskBillID,bob.GoodsCostPrice,bob.GoodsCostOrder,bob.GoodsNumber,
                                    bob.ProduceDate,bob.ValidDate,bob.IsGift,bob.IsService,p.ifserial,bob.PriceSource,bob.ShowOrder,
                                    bob.BillNumberID AS OrderBillNumberID,bob.ID AS OrderBillID,bob.BillType AS OrderBillType,
                                    bob.IsStop,bob.IsGoodsBillRefer,bob.IsDone,
                                    boiud.BillType,
                                    boiud.UD1 as BillDIY_Ud1,
                                    boiud.UD2 as BillDIY_Ud2,
                                    boiud.UD3 as BillDIY_Ud3,
                                    boiud.UD4 as BillDIY_Ud4,
                                    boiud.UD5 as BillDIY_Ud5,
                                    boiud.UD6 as BillDIY_Ud6,
                                    boiud.UD7 as BillDIY_Ud7,
                                    boiud.UD8 as BillDIY_Ud8,
                                    boiud.UD9 as BillDIY_Ud9,
                                    boiud.UD10 as BillDIY_Ud10,
                                    boiud.UD11 as BillDIY_Ud11,
                                    boiud.UD12 as BillDIY_Ud12,
                                    boiud.UD13 as BillDIY_Ud13,
                                    boiud.UD14 as BillDIY_Ud14,
                                    boiud.UD15 as BillDIY_Ud15,
                                    boiud.UD16 as BillDIY_Ud16,
                                    boiud.UD17 as BillDIY_Ud17,
                                    boiud.UD18 as BillDIY_Ud18,
                                    boiud.UD19 as BillDIY_Ud19,
                                    boiud.UD20 as BillDIY_Ud20,
                                    boiud.UD21 as BillDIY_Ud21,
                                    boiud.UD22 as BillDIY_Ud22,
                                    boiud.UD23 as BillDIY_Ud23,
                                    boiud.UD24 as BillDIY_Ud24,
                                    boiud.UD25 as BillDIY_Ud25,
                                    boiud.UD26 as BillDIY_Ud26,
                                    boiud.UD27 as BillDIY_Ud27,
                                    boiud.UD28 as BillDIY_Ud28,
                                    boiud.UD29 as BillDIY_Ud29,
                                    boiud.UD30 as BillDIY_Ud30,
                                    boiud.UD31 as BillDIY_Ud31,
                                    boiud.UD32 as BillDIY_Ud32
                                    ,p.costingmethod
                                FROM dbo.Bill_OrderBill bob
                                LEFT JOIN dbo.Bas_PType p ON bob.PID = p.PID
                                LEFT JOIN dbo.Bas_Stock K ON bob.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON bob.SID = S.SID
                                LEFT JOIN dbo.Bas_CargoType CT ON bob.CargoID = CT.CargoID
                                LEFT JOIN dbo.Bas_PType_Item bpi ON bob.ItemID = bpi.ItemID
                                LEFT JOIN dbo.Bas_PType_Unit bpu ON bob.MUID = bpu.UId
                                LEFT JOIN dbo.Bill_OrderBill_UserDefine boiud ON bob.BillNumberId = boiud.BillNumberID AND bob.Billtype = boiud.BillType
                                WHERE bob.BillNumberID = @BillNumberID AND bob.BillType = @Billtype
                                    AND bob.ID IN ({0})";
            }

            // Combination (packet) rows. The WHERE clause filters only on BillNumberID and the
            // requested IDs, with no BillType condition. FromCombineIndex from these rows is used
            // later to find their component lines.
            string combineOrderdetailsql = @"SELECT bocd.ID,bocd.PID,p.FullName AS PFullName,p.EntryCode,bocd.CargoID,CT.FullName AS CargoFullName,bocd.ItemID,
                                            bpi.FullName AS ItemName,bocd.UID,bocd.IsBaseUnitID,bocd.Qty,bocd.MUID AS muid,bpu.FullName AS munit,bocd.MQty,bocd.MUnitRate,
                                            bocd.MUnitMsg,bocd.FloatUID,bocd.FloatUnitRate,bocd.FloatUnitMsg,bocd.FloatQty,bocd.GoodsCostOrder,bocd.FromBillType,
                                            bocd.FromBillNumberID,bocd.FromBillID,bocd.FromCombineIndex,bocd.ProductionDiff,p.Standard,p.CostingMethod,p.IfSerial,p.SerialCount,p.ItemTypeid,p.IfUseGoodsNum
                                            FROM dbo.Bill_OrderCombindetail bocd
                                            LEFT JOIN dbo.Bas_PType p ON bocd.PID = p.PID
                                            LEFT JOIN dbo.Bas_CargoType CT ON bocd.CargoID = CT.CargoID
                                            LEFT JOIN dbo.Bas_PType_Item bpi ON bocd.ItemID = bpi.ItemID
                                            LEFT JOIN dbo.Bas_PType_Unit bpu ON bocd.MUID = bpu.UId
                                            WHERE bocd.BillNumberID = @BillNumberID
                                                AND bocd.ID IN ({0})";

            // Component product lines of the combination rows, read from Bill_OrderBill. Lines are
            // matched by FromCombineIndex, not by ID, and {0} receives the index list built from
            // the combination rows.
            string combinePtypeOrderdetailsql = @"SELECT bob.BillNumberID,bob.BillType,bob.BillDate,bob.ID,bob.PID,p.FullName,bob.KID,
                                                    K.FullName AS KFullName,bob.SID,S.FullName AS SFullName,bob.UID,bob.CargoID,p.UserCode,
                                                    bob.MUID AS muid,bpu.FullName AS munit,bob.FloatUID,
                                                    CT.FullName AS CargoFullName,bob.ItemID,bpi.FullName AS ItemName,
                                                    bob.Qty,bob.Price,bob.NPrice,bob.Total,bob.NTotal,bob.Discount,bob.DiscountPrice,
                                                    bob.NDiscountPrice,bob.DiscountTotal,bob.NDiscountTotal,bob.Tax,bob.TaxPrice,bob.NTaxPrice,
                                                    bob.TaxTotal,bob.NTaxTotal,bob.TaxMoney,bob.NTaxMoney,bob.IsBaseUnitID,bob.MQty,bob.MUnitRate,
                                                    bob.MUnitMsg,bob.MPrice,bob.NMPrice,bob.MDiscountPrice,bob.NMDiscountPrice,bob.MTaxPrice,
                                                    bob.NMTaxPrice,bob.FloatUnitRate,bob.FloatUnitMsg,bob.FloatQty,bob.ReachDate,bob.ReachQty,
                                                    bob.ReachFloatQty,bob.ReachDiscountTotal,bob.ReachNDiscountTotal,bob.ReachTaxTotal,
                                                    bob.ReachNTaxTotal,bob.ReferQty,bob.Remarks,bob.FromBillNumberID,bob.FromBillID,
                                                    bob.RequestBillNumberID,bob.RequestBillID,bob.AskBillNumberID,bob.AskBillID,
                                                    bob.GoodsCostPrice,bob.GoodsCostOrder,bob.GoodsNumber,bob.ProduceDate,bob.ValidDate,
                                                    bob.IsGift,bob.IsService,bob.PriceSource,bob.ShowOrder, bob.FromCombineIndex,
                                                    p.IfSerial,p.SerialCount,p.ItemTypeid,p.IfUseGoodsNum,
                                                    p.CostingMethod
                                                    FROM dbo.Bill_OrderBill bob
                                                    LEFT JOIN dbo.Bas_PType p ON bob.PID = p.PID
                                                    LEFT JOIN dbo.Bas_Stock K ON bob.KID = K.KID
                                                    LEFT JOIN dbo.Bas_SType S ON bob.SID = S.SID
                                                    LEFT JOIN dbo.Bas_CargoType CT ON bob.CargoID = CT.CargoID
                                                    LEFT JOIN dbo.Bas_PType_Item bpi ON bob.ItemID = bpi.ItemID
                                                    LEFT JOIN dbo.Bas_PType_Unit bpu ON bob.MUID = bpu.UId
                                                    WHERE bob.BillNumberID = @BillNumberID AND bob.BillType = @Billtype
                                                        AND bob.FromCombineIndex IN ({0})";

            #endregion

            // A single connection is opened and reused for every order in the loop, including the
            // multi-account lookup, which receives it as an argument.
            var result = new List<Dto.OrderBillDto>();
            using (var con = _dbConnectionFacotry.Create())
            {
                foreach(var item in orderIDs)
                {
                    var orderid = item.BillNumberID;
                    // The header is expected to exist for each BillNumberID and billType, because
                    // the first-or-default result is used without a null check in the lines that
                    // follow. Dapper sends the enum parameter as its underlying integer value.
                    var orderMain = con.Query<Dto.OrderBillDto>(orderSql, new { BillNumberId = orderid, Billtype = billType }).FirstOrDefault();
                    // Built from the header just read, so the multi-account lookup uses the bill's
                    // stored AID and IfMulAccount flag, not values taken from the input.
                    var _maserInfo = new MultipleAccountQueryParams
                    {
                        AId = orderMain.AID,
                        BillnumberId = orderMain.BillNumberID,
                        BillType = Convert.ToInt32(billType),
                        IfMulAccount = orderMain.IfMulAccount
                    };
                    // Runs on the same open connection as the header query.
                    orderMain.MultAType = multAccountAppService.GetAtypeDetails(con, _maserInfo);
                    // The line IDs of this order are turned into SQL list text. For example, IDs
                    // 3, 7 and 12 become "3,7,12", and the detail query then ends with "bob.ID IN
                    // (3,7,12)".
                    var ids = string.Join(",", item.IDs.Select(id => id.ToString()).ToList());
                    if (billType == BillType.BUYORDER_VCHTYPE || billType == BillType.采购退单)
                    {
                        // Purchase types load their plain detail rows into Details. CombinDetails
                        // and CombinPtypeDetails are left unset.
                        orderMain.Details = con.Query<Dto.OrderDetailDto>(string.Format(orderdetailsql, ids), new { BillNumberId = orderid, Billtype = billType }).ToList();
                    }
                    else if (billType == BillType.PACKET_VCHTYPE)
                    {
                        // For PACKET_VCHTYPE the requested IDs select combination rows, not plain
                        // detail lines.
                        orderMain.CombinDetails = con.Query<Dto.OrderCombinDetailDto>(string.Format(combineOrderdetailsql, ids), new { BillNumberId = orderid }).ToList();
                        // ids is reused to hold the combination indexes. For example, combination
                        // rows with FromCombineIndex 1 and 4 give "1,4", so only component lines
                        // belonging to those two combinations are loaded.
                        ids = string.Join(",", orderMain.CombinDetails.Select(p => p.FromCombineIndex).ToList());
                        orderMain.CombinPtypeDetails = con.Query<Dto.OrderCombinPtypeDetailDto>(string.Format(combinePtypeOrderdetailsql, ids), new { BillNumberId = orderid, Billtype = billType }).ToList();
                    }
                    // For bill types outside the branches above, only the header and MultAType are
                    // filled before the order is added.
                    result.Add(orderMain);
                }

                return result;
            }
        }

        /// <summary>
        /// 根据配置获取成交价来源
        /// </summary>
        /// <param name="priceSource"></param>
        /// <returns></returns>
        public string GetPriceSourceText(int priceSource)
        {
            // The initial empty string is overwritten by TryGetValue. When the code is missing,
            // the out value becomes null, so callers get null rather than "".
            var sourceText = "";
            // Called before the lookup on every call, so PriceSourceDic is filled even when this
            // is the first method to use it.
            InitPriceSourceDic();

            PriceSourceDic.TryGetValue(priceSource, out sourceText);
            return sourceText;
        }

        /// <summary>
        /// 根据配置获取成交价来源
        /// </summary>
        /// <param name="priceSourceText"></param>
        /// <returns></returns>
        public int GetPriceSourceText(string priceSourceText)
        {
            // The -1 is always overwritten on the next statement and is never returned.
            var sourceNum = -1;
            InitPriceSourceDic();

            // This is a reverse lookup by an exact, case-sensitive text match. When no entry
            // matches, FirstOrDefault returns a default pair whose Key is 0, so unknown text
            // yields 0, not -1. If several codes share the same text, the first one in enumeration
            // order is returned.
            sourceNum = PriceSourceDic.FirstOrDefault(k => k.Value.Equals(priceSourceText)).Key;
            return sourceNum;
        }

        public List<CombinationDetailDto> QueryCombinationPtypeInfo(int PID)
        {
            // Returned unchanged as an empty list only if the catch block lets execution continue.
            List<CombinationDetailDto> result = new List<CombinationDetailDto>();
            using (var con = _dbConnectionFacotry.Create())
            {
                try
                {
                    var paraCombinPID = new SqlDbParameters();
                    paraCombinPID.Add("@CombinPID", PID);
                    // Finds the combination model for the given combination product PID. With no
                    // matching row, FirstOrDefault on an int query gives 0.
                    var combinModelIDObj = con.Query<int>(@"
                        SELECT
                            CombinModelID
                        FROM Mo_CombinProduct
                        WHERE CombinPID=@CombinPID
                    ", paraCombinPID).FirstOrDefault();
                    // The ToString and TryParse round trip returns the same integer, so
                    // combinModelID equals the looked-up value, or 0 when no model was found.
                    int combinModelID = 0;
                    int.TryParse(combinModelIDObj.ToString(), out combinModelID);

                    var paraCombinModelID = new SqlDbParameters();
                    paraCombinModelID.Add("@CombinModelID", combinModelID);
                    // Template lines of the model. totalrate is each line's share of the model's
                    // total value. For example, lines of 2 × 5 and 3 × 10 sum to 40, giving rates
                    // 10/40 = 0.25 and 30/40 = 0.75. The INNER JOINs drop lines whose product or
                    // base unit row is missing, and each default-stock row for a product produces
                    // its own result row.
                    result = con.Query<CombinationDetailDto>(@"
                        SELECT
                            c.PID,
                            p.UserCode,
                            p.FullName,
                            u.FullName AS Unit,
                            c.Qty as combinationqty,
                            c.Price as  combinationprice,
                            c.Qty * c.Price AS Total,
                            c.ItemID,
                            i.FullName AS ItemName,
                            p.Standard,
                            p.EntryCode,
                            c.Remark,
                            d.KID,
                            k.FullName AS KFullName,
                          (c.price * c.qty)/(SELECT SUM(qty * price) FROM  Mo_CombinProductDetail cd WHERE cd.CombinModelID=c.CombinModelID)     as  totalrate,
                            P.IfSerial,P.SerialCount,P.ItemTypeid,P.IfUseGoodsNum,P.CostingMethod
                        FROM Mo_CombinProductDetail c
                        INNER JOIN Bas_PType p ON c.PID = p.PID
                        INNER JOIN Bas_PType_Unit u ON p.BaseUnitId = u.UID
                        LEFT JOIN Bas_PType_Item i ON c.ItemID = i.ItemID
                        LEFT JOIN Bas_PType_DefaultStock d ON d.PID=p.PID
                        LEFT JOIN Bas_Stock k ON k.KID=d.KID
                        WHERE CombinModelID = @CombinModelID
                    ", paraCombinModelID).ToList();
                }
                catch
                {
                    // Any failure in either query is replaced by this fixed message, and the
                    // original exception is not passed to ThrowError.
                    BillHandleResultException.ThrowError(true, "读取组合品明细错误！");
                }
            }
            return result;
        }

        /// <summary>
        /// 返回vip的信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            // endcent is the sum of the starting and accumulated points, for example 100 + 250 =
            // 350. The config subquery is joined ON 1=1 so its single Value appears on every row.
            // When Value is '0', the card-level BalanceChargeMoney is used. Any other value, or a
            // missing config row (a NULL Value), takes the store-level balance, or 0 when the card
            // has no Bas_VipCard_Stype row.
            var sql = @" SELECT bvc.ID AS VIPID,bvc.VipCardCode,bvc.VipCardTypeID,bvct.DiscountType,bb.FullName AS bfullname,
                                bvc.Name,bvc.IsValueCard,bvc.BeginCent+bvc.totalCent AS endcent,bvct.TypeName,bvc.BeginCent,bvc.totalCent,
                                CASE config.Value WHEN '0' THEN bvc.BalanceChargeMoney ELSE ISNULL(bvcs.BalanceChargeMoney,0) END AS stypeczyemoney
                            FROM dbo.Bas_VipCard bvc
                            LEFT JOIN dbo.Bas_VipCardType bvct ON bvc.VipCardTypeID = bvct.VipCardTypeID
                            LEFT JOIN dbo.Bas_BType bb ON bvc.BID=bb.BID
                            LEFT JOIN Bas_VipCard_Stype bvcs ON bvc.ID = bvcs.VipID
                            LEFT JOIN (SELECT Value FROM dbo.Sys_Userconfig WHERE ConfigName = 'vipBillStoredByStypeId') config ON 1=1
                            WHERE bvc.ID=@VIPID";
            using (var con = _dbConnectionFacotry.Create())
            {
                // Returns null when no card has this ID. Because a card can have one
                // Bas_VipCard_Stype row per store, several rows may come back and only the first
                // is used.
                var result = con.Query<VipCardInfoDto>(sql, new { VIPID = vipid }).FirstOrDefault();
                return result;
            }
        }

        /// <summary>
        /// Saves the header defaults of the bill being entered, one Sys_RecordInfo row per bill
        /// type and operator. Each group of bill types stores its own set of columns.
        /// </summary>
        public void SetBillPhysicalMemory(object data)
        {
            // Converts the incoming object into a header DTO. Every branch below reads its values
            // only from billData and SessionManager.
            var billData = GetBillHeaderDto(data);
            //采购单
            if (billData.BillType == BillType.采购单)
            {
                // For 采购单 the row keeps units, employee, department, currency, stock in/out,
                // PacketDiff and ARType. Rate, Discount, Tax, AID and SettleStyle are not stored
                // for this type.
                var sql = "INSERT INTO Sys_RecordInfo (SID,BillType,OPID,DealBID,BID,EID,DID,CID,KInID,KOutID,PacketDiff,ARType) " +
                    "VALUES(@SID,@BillType,@OPID,@DealBID,@BID,@EID,@DID,@CID,@KInID,@KOutID,@PacketDiff,@ARType)";
                //存在记录则编辑
                if (GetBillPhysicalMemory(billData.BillType, SessionManager.EID) != null)
                {
                    // The update keys on BillType and OPID, the same pair that
                    // GetBillPhysicalMemory was given, so only the current operator's row for this
                    // bill type is changed.
                    sql = @" 
                    update Sys_RecordInfo  set SID=@sid,DealBID=@DealBID,BID=@BID,EID=@EID,DID=@DID,CID=@CID,KInID=@KInID,KOutID=@KOutID,PacketDiff=@PacketDiff,ARType=@ARType where BillType=@BillType and OPID=@OPID ";
                }
                using (var con = _dbConnectionFacotry.Create())
                {
                    var para = new SqlDbParameters();
                    para.Add("@SID", billData.SID);
                    para.Add("@BillType", billData.BillType);
                    // OPID is always the logged-in employee from SessionManager, not billData.EID,
                    // so the stored defaults belong to the operator even when the bill names
                    // another employee.
                    para.Add("@OPID", SessionManager.EID);
                    para.Add("@DealBID", billData.DealBID);
                    para.Add("@BID", billData.BID);
                    para.Add("@EID", billData.EID);
                    para.Add("@DID", billData.DID);
                    para.Add("@CID", billData.CID);
                    para.Add("@KInID", billData.KInID);
                    para.Add("@KOutID", billData.KOutID);
                    para.Add("@PacketDiff", billData.PacketDiff);
                    para.Add("@ARType", billData.ARType);
                    con.Execute(sql, para);
                }
            }
            //退货退单、采购退货
            else if (billData.BillType == BillType.BUYBACK_VCHTYPE || billData.BillType == BillType.退货退单)
            {
                // For the two return types, only MakeOutMode is stored.
                var sql = "INSERT INTO Sys_RecordInfo (BillType,OPID,MakeOutMode) " +
                    "VALUES(@BillType,@OPID,@MakeOutMode)";

                // Non-null means the operator already has a row for this bill type, so the SQL
                // switches from insert to update.
                if (GetBillPhysicalMemory(billData.BillType, SessionManager.EID) != null)
                {
                    sql = @" 
                    update Sys_RecordInfo  set MakeOutMode=@MakeOutMode where BillType=@BillType and OPID=@OPID ";
                }

                using (var con = _dbConnectionFacotry.Create())
                {
                    var para = new SqlDbParameters();
                    para.Add("@BillType", billData.BillType);
                    para.Add("@OPID", SessionManager.EID);
                    para.Add("@MakeOutMode", billData.MakeOutMode);
                    con.Execute(sql, para);
                }
            }
            //生产单、拆卸单、拆装单
            else if (billData.BillType == BillType.生产单 || billData.BillType == BillType.拆卸单 || billData.BillType == BillType.拆装单)
            {
                // For production, disassembly and assembly bills, the stock unit and the three
                // production flags are stored.
                var sql = "INSERT INTO Sys_RecordInfo (SID,BillType,OPID,IfTrashInStock,IsAutoGenerateMaterBill,ModifyProductionMaterialQty) " +
                    "VALUES(@SID,@BillType,@OPID,@IfTrashInStock,@IsAutoGenerateMaterBill,@ModifyProductionMaterialQty)";

                // The existence check and the write below use separate connections, and both
                // depend on the same BillType and EID values.
                if (GetBillPhysicalMemory(billData.BillType, SessionManager.EID) != null)
                {
                    sql = @" 
                    update Sys_RecordInfo  set SID=@sid,IfTrashInStock=@IfTrashInStock,IsAutoGenerateMaterBill=@IsAutoGenerateMaterBill,ModifyProductionMaterialQty = @ModifyProductionMaterialQty where BillType=@BillType and OPID=@OPID ";
                }
                using (var con = _dbConnectionFacotry.Create())
                {
                    var para = new SqlDbParameters();
                    para.Add("@SID", billData.SID);
                    para.Add("@BillType", billData.BillType);
                    para.Add("@OPID", SessionManager.EID);
                    para.Add("@IfTrashInStock", billData.IfTrashInStock);
                    para.Add("@IsAutoGenerateMaterBill", billData.IsAutoGenerateMaterBill);
                    para.Add("@ModifyProductionMaterialQty", billData.ModifyProductionMaterialQty);
                    con.Execute(sql, para);
                }
            }
            //其他单据
            else
            {
                // This batch first resolves @itemid from Ac_Items. The variable is set only when
                // @AID matches a row whose ParId has one of the two listed prefixes; otherwise
                // @itemid stays NULL and the insert stores NULL in AID.
                var sql = @" DECLARE  @itemid INT
                SELECT @itemid = aid FROM Ac_Items WHERE AId=@AID AND  (ParId LIKE '0000100003%' OR ParId LIKE '0000100004%')

                INSERT	INTO Sys_RecordInfo (SID,BillType,OPID,DealBID,BID,EID,DID,CID,KInID,KOutID,Rate,Discount,Tax,AID,SettleStyle,ARType) " +
                    "VALUES(@SID,@BillType,@OPID,@DealBID,@BID,@EID,@DID,@CID,@KInID,@KOutID,@Rate,@Discount,@Tax,@itemid,@SettleStyle,@ARType)";
                if (GetBillPhysicalMemory(billData.BillType, SessionManager.EID) != null)
                {
                    // The update uses isnull(@itemid, AID), so an AID that fails the Ac_Items
                    // check leaves the previously saved AID in place instead of clearing it.
                    sql = @" DECLARE  @itemid INT
                    SELECT @itemid = aid FROM Ac_Items WHERE AId=@AID AND  (ParId LIKE '0000100003%' OR ParId LIKE '0000100004%')
                    update Sys_RecordInfo  set SID=@sid,DealBID=@DealBID,BID=@BID,EID=@EID,DID=@DID,CID=@CID,KInID=@KInID,KOutID=@KOutID,Rate=@Rate,Discount=@Discount,Tax=@Tax,AID=isnull(@itemid,AID),SettleStyle=@SettleStyle,ARType=@ARType where BillType=@BillType and OPID=@OPID ";
                }
                using (var con = _dbConnectionFacotry.Create())
                {
                    var para = new SqlDbParameters();
                    para.Add("@SID", billData.SID);
                    para.Add("@BillType", billData.BillType);
                    para.Add("@OPID", SessionManager.EID);
                    para.Add("@DealBID", billData.DealBID);
                    para.Add("@BID", billData.BID);
                    para.Add("@EID", billData.EID);
                    para.Add("@DID", billData.DID);
                    para.Add("@CID", billData.CID);
                    para.Add("@KInID", billData.KInID);
                    para.Add("@KOutID", billData.KOutID);
                    para.Add("@Rate", billData.Rate);
                    para.Add("@Discount", billData.Discount);
                    para.Add("@Tax", billData.Tax);
                    // @AID is only an input to the Ac_Items lookup in the batch. The value written
                    // to the AID column is @itemid.
                    para.Add("@AID", billData.AID);
                    para.Add("@SettleStyle", billData.SettleStyle);
                    para.Add("@ARType", billData.ARType);
                    con.Execute(sql, para);
                }
            }
        }
    }
}
