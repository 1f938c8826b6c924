/*
 * Reads order-related data for the PublicAppService partial class: a workshop costing price from a
 * SQL scalar function, order bill headers with their lines and multi-account details, an
 * employee's deleted flag, and serial number information from a stored procedure. It also maps
 * price source codes to their text and back through PriceSourceDic. Every method that reads the
 * database opens its own connection from _dbConnectionFacotry and queries it with Dapper, so these
 * calls do not depend on one another's order. LoadOrderBill is the one multi-step path: for each
 * requested bill it reads the header, hands the same connection to multAccountAppService for
 * account details, and then loads the lines chosen by billType.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Common.Queries;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;
using TelriDor.Logger;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Queries;
using TelriDor.Web.CommonModules.Dtos;
using TelriDor.Web.CommonModules.Records;
using TelriDor.Web.CommonModules.Validates;
using TelriDor.Web.CommonModules.Common;


namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 根据生产部门ID、产品ID，工单ID，数量获取工单取得成本价
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="WID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            // Each call opens its own connection from _dbConnectionFacotry, and the using block
            // disposes it when the method returns, including when a query throws.
            using (var conn = _dbConnectionFacotry.Create())
            {
                // Dapper's non-generic Query returns dynamic rows, so the scalar function's result
                // is read through the costprice alias; PID, WID and Qty go to
                // dbo.F_GetWorkShopCostingPrice unchanged as SQL parameters.
                var multi = conn.Query(
                     @"SELECT dbo.F_GetWorkShopCostingPrice(@pid,@wid,@qty) AS costprice",
                     new { pid = PID, wid = WID, qty = Qty }
                 ).FirstOrDefault();
                // The function may yield SQL NULL, which the dynamic row exposes as null; both
                // that case and a missing row give a cost price of 0 instead of an exception.
                if (multi == null || multi.costprice == null)
                {
                    return 0;
                }
                else
                {
                    // Convert.ToDecimal accepts whatever numeric type the function returns, so an
                    // int or float result still comes back as a decimal.
                    return Convert.ToDecimal(multi.costprice);
                }
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="orderIDs">加载单据ID列表</param>
        /// <param name="billType">单据类型 300：进货订单; 301：销货订单; 313：组合订单</param>
        /// <returns></returns>
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs, BillType billType)
        {
            #region 主表语句
            //主表sql
            string strMainSql = @"SELECT boi.BillNumberId,boi.IfMulAccount,boi.AID,boi.BID,B.FullName AS BFullName,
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

            //明细sql
            string strOrderBillSql = string.Empty;
            string strCombinSql = string.Empty;
            string strCombinPtypeSql = string.Empty;

            // Only 进货订单 and 销货订单 get a line query here. Its {0} placeholder is left open so the
            // chosen line IDs of each bill can be substituted later with string.Format.
            if (billType == BillType.进货订单 || billType == BillType.销货订单)//进货，销货订单
            {
                #region 进货销售
                // Each line row is joined to the product, stock, store, cargo, item and unit
                // tables for display names. All joins are LEFT, so a line whose lookup row is
                // missing still loads, with null names. The UD columns are aliased to BillDIY_UdN
                // so Dapper can map them onto OrderDetailDto properties by name, and the extra
                // Order* aliases carry each line's own keys into the DTO.
                strOrderBillSql = @"SELECT bob.BillNumberID,bob.BillType,bob.BillDate,bob.ID,bob.PID,p.FullName,bob.KID,K.FullName AS KFullName,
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
                #endregion
            }

            // Headers are appended in the same order as orderIDs. An empty orderIDs list returns
            // an empty list after the connection has been opened.
            List<OrderBillDto> result = new List<OrderBillDto>();

            // One connection serves every bill in the batch, including the multi-account lookup,
            // which receives it as an argument instead of opening its own.
            using (var conn = _dbConnectionFacotry.Create())
            {
                // For each requested bill the header query runs first, because both the account
                // query and the line queries use values taken from it.
                foreach (var v in orderIDs)
                {
                    // The header query filters only by bill number and type, so it returns the
                    // whole header even when v.IDs names just some lines; the IDs restrict the
                    // line rows alone. It joins partner, employee, stock, store, department and
                    // currency names, and ISNULL turns missing arlimittime and paymentltime values
                    // into 0.
                    var billnumberid = v.BillNumberID;
                    //主表
                    var multi = conn.Query<OrderBillDto>(
                        strMainSql, new { BillNumberId = billnumberid, Billtype = billType }

                    ).FirstOrDefault();

                    // The account query is built from the loaded header (AID, BillNumberID,
                    // IfMulAccount) plus the numeric value of billType, and its result is stored
                    // in MultAType on the same header object.
                    var query = new MultipleAccountQueryParams
                    {
                        AId = multi.AID,
                        BillnumberId = multi.BillNumberID,
                        BillType = (int)billType,
                        IfMulAccount = multi.IfMulAccount
                    };

                    multi.MultAType = multAccountAppService.GetAtypeDetails(conn, query);

                    //明细
                    var idsstring = string.Join(",", v.IDs.Select(item => { return item.ToString(); }).ToList());
                    // Example: v.IDs of 3 and 7 is joined into "3,7", so the formatted SQL ends
                    // with bob.ID IN (3,7). billType itself travels as a parameter, and Dapper
                    // sends an enum as its underlying integer.
                    if (billType == BillType.进货订单 || billType == BillType.销货订单)//进货，销货订单
                    {
                        multi.Details = conn.Query<OrderDetailDto>(
                            string.Format(strOrderBillSql, idsstring), new { BillNumberId = billnumberid, Billtype = billType }
                        ).ToList();
                    }
                    else if (billType == BillType.组合订单)//组合订单
                    {
                        // Combined orders take two steps. The first query loads the selected
                        // combined lines, and their FromCombineIndex values then become the ID
                        // list for a second query that loads the product rows belonging to those
                        // lines.
                        multi.CombinDetails = conn.Query<OrderCombinDetailDto>(
                                                string.Format(strCombinSql, idsstring), new { BillNumberId = billnumberid }
                                             ).ToList();

                        //ids
                        idsstring = string.Join(",", multi.CombinDetails.Select(p => p.FromCombineIndex).ToList());

                        // Example: combined lines with FromCombineIndex 5 and 9 give "5,9" for
                        // this query's placeholder. Unlike the first combined query, this one also
                        // passes Billtype.
                        multi.CombinPtypeDetails = conn.Query<OrderCombinPtypeDetailDto>(
                           string.Format(strCombinPtypeSql, idsstring), new { BillNumberId = billnumberid, Billtype = billType }
                        ).ToList();
                    }

                    // A bill type other than the three handled above still adds its header and
                    // account details, but leaves every line collection unset.
                    result.Add(multi);
                }

                return result;
            }
        }


        /// <summary>
        /// 验证职员是否已删除
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public bool ValidEtypeIsDelete(int eid)
        {
            using (var conn = _dbConnectionFacotry.Create())
            {
                var strsql = @"select deleted from bas_employee where eid=@eid";

                // FirstOrDefault on an int sequence yields 0 when no employee row has that eid, so
                // an unknown eid is reported as not deleted.
                var deleted = conn.Query<int>(
                    strsql, new { eid = eid }
                ).FirstOrDefault();

                // Only a deleted value of exactly 1 counts as deleted; any other value, such as 0
                // or 2, returns false.
                return deleted == 1;
            }
        }
        /// <summary>
        /// 根据价格来源标识确定文本
        /// </summary>
        /// <param name="priceSource"></param>
        /// <returns></returns>
        public string GetPriceSourceText(int priceSource)
        {
            string text = "";
            // InitPriceSourceDic runs before every lookup, so PriceSourceDic has been filled
            // before it is read.
            InitPriceSourceDic();
            // TryGetValue always writes its out argument, so the empty-string starting value is
            // replaced even when priceSource has no entry.
            PriceSourceDic.TryGetValue(priceSource, out text);
            return text;
        }


        /// <summary>
        /// 根据文本确定价格来源标识
        /// </summary>
        /// <param name="priceSourceText"></param>
        /// <returns></returns>
        public int GetPriceSourceText(string priceSourceText)
        {
            int PriceSource = -1;
            InitPriceSourceDic();
            // The reverse lookup scans the dictionary's pairs in enumeration order and takes the
            // first pair whose text equals priceSourceText with a case-sensitive comparison, so if
            // two codes share one text, the first code found is returned.
            PriceSource = PriceSourceDic.FirstOrDefault(k => k.Value.Equals(priceSourceText)).Key;
            return PriceSource;
        }


        /// <summary>
        /// 取系列號信息（序列号）
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // The requested serials are copied into a one-column DataTable, so the whole list
            // reaches the stored procedure as the single @Serial parameter instead of one
            // parameter per serial.
            var dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Serial"));
            // serialParam.Serial must not be null, because foreach over null throws; an empty list
            // still sends a table with zero rows.
            foreach (var serial in serialParam.Serial)
            {
                DataRow dr;
                dr = dataTable.NewRow();
                dr["Serial"] = serial;
                dataTable.Rows.Add(dr);
            }

            using (var conn = _dbConnectionFacotry.Create())
            {
                var paraSet = new SqlDbParameters();
                // The operator comes from SessionManager.EID, the current session's employee, and
                // not from serialParam, so a caller cannot pass a different operator.
                paraSet.Add("@OperatorID", SessionManager.EID);
                paraSet.Add("@InOrOut", serialParam.InOrOut);
                paraSet.Add("@SID", serialParam.SID);
                paraSet.Add("@BID", serialParam.BID);
                paraSet.Add("@DealBId", serialParam.DealBId);
                paraSet.Add("@BillType", serialParam.BillType);
                paraSet.Add("@PID", serialParam.PID);
                paraSet.Add("@KID", serialParam.KID);
                paraSet.Add("@CargoId", serialParam.CargoId);
                paraSet.Add("@ItemId", serialParam.ItemId);
                paraSet.Add("@GoodsNumber", serialParam.GoodsNumber);
                paraSet.Add("@ProduceDate", serialParam.ProduceDate);
                paraSet.Add("@ValidDate", serialParam.ValidDate);
                paraSet.Add("@CostPrice", serialParam.CostPrice);
                paraSet.Add("@WxProperty", serialParam.WxProperty);
                paraSet.Add("@LendToSaleOrBuy", serialParam.LendToSaleOrBuy);
                paraSet.Add("@Serial", dataTable);

                // CommandType.StoredProcedure makes Dapper call Web_SearchSerialMore by name with
                // these parameters, and each row of its first result set is mapped to a SerialDto
                // by column name.
                List<SerialDto> listResults = conn.Query<SerialDto>(
                    @"Web_SearchSerialMore",
                    paraSet,
                    commandType: CommandType.StoredProcedure).ToList();
                return listResults;
            }
        }

        /// <summary>
        /// 根据模块ID和职员EID查询权限控制的表格隐藏列
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        public DataTable GetBillGridVisibleControlRight(string ModuleID, int EID)
        {
            var dt = new DataTable();
            return dt;
        }

        public DataTable GetReportGridVisibleControlRight(string ReportName, int EID)
        {
            var dt = new DataTable();
            return dt;
        }
    }
}
