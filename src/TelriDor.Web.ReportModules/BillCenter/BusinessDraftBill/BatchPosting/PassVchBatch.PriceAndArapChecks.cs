/*
 * Holds per-bill checks run during batch posting, each of which returns true with a user message
 * in msg when the bill must not be posted. Most checks query the bill's detail rows through the
 * supplied IDbContext, using the table name from GetDetailTableName, and some of them also read
 * global settings from UserConfigSetting and LimitSetting. AchieveARValue supplies the customer's
 * current balance and credit limit to ValidArapTotal. The bill-level ValidLowerCostPrice calls the
 * row-level overload once per detail line and stops at the first line that fails. Every check
 * clears msg first, so a false result leaves msg empty.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TelriDor.DbConnection;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService;
using AutoMapper;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 过账模块
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 检查是否有序列号
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billNumberId"></param>
        /// <param name="billCode"></param>
        /// <returns></returns>
        private bool CheckSerial(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // Serial checks only run when serial numbers are enabled both for the application and
            // in user settings; otherwise the method returns false without querying.
            if (ApplicationSetting.CheckCanSerial() && UserConfigSetting.mngSerial)
            {
                string biilTableName = GetDetailTableName(dbContext, billtype);
                // The serial table is named by appending "_Serial" to the detail table name, and
                // its rows link to detail lines through BillNumberID and BillDetailID.
                string serialTableName = GetDetailTableName(dbContext, billtype) + "_Serial";
                string sWhere = string.Empty;
                // For bill types 804 and 705 this condition is added to the join, so the first
                // query only counts serial rows with InOrOut=1.
                if (billtype == (BillType)804 || billtype == (BillType)705)
                {
                    sWhere = " and b.InOrOut=1 ";
                }
                // The first query looks for a product that has a non-empty serial recorded on this
                // bill even though the product has IfSerial=0.
                string sql = "SELECT TOP 1 c.FullName FROM " + biilTableName + " a inner join " + serialTableName + " b on a.billnumberid=b.billnumberid and a.id=b.BillDetailID " + sWhere + " inner join Bas_PType c on a.pid=c.pid WHERE a.BillNumberID=" + billnumberid + " AND DATALENGTH(b.Serial)>0 AND c.IfSerial=0";
                var hashObject = dbContext.SelectFirstRow(sql);
                if (hashObject != null)
                {
                    msg = string.Format("单据【{0}】明细中的商品 [{1}] 没有采用序列号强制管理，不能录入序列号，请确认后重试！", billcode, hashObject.GetValue("fullname", string.Empty));
                    return true;
                }
                // The second query uses a left join, so a detail line with no serial row gets an
                // empty string through ISNULL and counts as missing. For bill type 57, a missing
                // serial is only reported when the global Costing setting or the product's
                // costingmethod is 3 and serialRelation is on. For any other type, for example 11,
                // "11=57" is false and "11!=57" is true, so every IfSerial=1 line without a serial
                // fails.
                sql = "SELECT TOP 1  c.FullName  FROM " + biilTableName + " a left join " + serialTableName + " b on a.billnumberid=b.billnumberid and a.id=b.BillDetailID inner join Bas_PType c on a.pid=c.pid WHERE a.BillNumberID=" + billnumberid + " AND DATALENGTH(isnull(b.Serial,''))<=0 AND c.IfSerial=1 and ((" + (int)billtype + "=57 and(" + UserConfigSetting.Costing + "=3 or c.costingmethod=3) and " + Convert.ToInt32(UserConfigSetting.serialRelation) + "=1) or " + (int)billtype + "!=57)";
                hashObject = dbContext.SelectFirstRow(sql);
                if (hashObject != null)
                {
                    msg = string.Format("单据【{0}】明细中的商品 [{1}] 采用了序列号强制管理，请您输入序列号！", billcode, hashObject.GetValue("fullname", string.Empty));
                    return true;
                }
            }
            // False means the settings are off or neither query found a row.
            return false;
        }
        /// <summary>
        /// 零售退货和零售补货定价类型为指定价格时，要保证该商品的单价不等于0
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckPrice(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            // Bill type 11 reads Bill_SaleBill and any other type reads Bill_BuyBill. Gift lines
            // are ignored, and only a non-gift line whose Price is exactly 0 blocks posting.
            string sql = "SELECT TOP 1 1 FROM " + (billtype == (BillType)11 ? "dbo.Bill_SaleBill" : "dbo.Bill_BuyBill") + " WHERE BillNumberId=" + billnumberid.ToString() + " AND IsGift<>1 AND Price=0 ";
            var hashObject = dbContext.SelectFirstRow(sql);
            if (hashObject != null)
            {
                msg = string.Format("单据编号【{0}】的单据明细中存在非赠品单价为0的商品，不能过账！", billcode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 过期会员卡
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="billdate"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ExistsExpVipCard(IDbContext dbContext, long billnumberid, string billcode, string billdate, ref string msg)
        {
            msg = string.Empty;
            // 会员过期
            string sql = " SELECT TOP 1 1 FROM Bill_VipChargeBill WHERE BillNumberId=@bid AND ExpiryDate<CONVERT(date,GETDATE()) ";
            // ExpiryDate is compared with today's date with the time removed, so a card that
            // expires today still passes.
            var hashObject = dbContext.SelectFirstRow(sql, new SqlDbParameters().Add("@bid", billnumberid));
            if (hashObject != null)
            {
                msg = string.Format("单据编号【{0}】存在会员卡已过期的明细，不能过账！", billcode);
                return true;
            }
            // Also blocks when a line's expiry date is earlier than the card's CreateDate in
            // Bas_VipCard.
            sql = "  SELECT TOP 1 1 FROM Bill_VipChargeBill a JOIN dbo.Bas_VipCard b ON a.VipId=b.ID  WHERE BillNumberId=@bid AND a.ExpiryDate<b.CreateDate ";
            hashObject = dbContext.SelectFirstRow(sql, new SqlDbParameters().Add("@bid", billnumberid));
            if (hashObject != null)
            {
                msg = string.Format("单据编号【{0}】存在有效期不能小于会员签发日期,不能过账！", billcode);
                return true;
            }

            //会员状态
            sql = " SELECT vipid FROM Bill_VipChargeBill WHERE BillNumberId=@bid ";
            // Each charge line's vipid is passed to CheckVipCardNo, which writes to the same msg.
            // The first card that fails stops the loop, and lines with vipid 0 or missing are
            // skipped.
            var hashObjectList = dbContext.Select(sql, new SqlDbParameters().Add("@bid", billnumberid));
            if(hashObjectList!=null)
            {
                foreach(var temphash in hashObjectList)
                {
                    if (temphash.GetValue<int>("vipid", 0) > 0 && CheckVipCardNo(dbContext, temphash.GetValue<int>("vipid", 0), billdate, billcode, ref msg))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据结算单位Id获取该结算单位的应收取总金额和信用额度
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bid"></param>
        /// <param name="araptotal"></param>
        /// <param name="arLimit"></param>
        private void AchieveARValue(IDbContext dbContext, int bid, int sid, ref decimal arapTotal, ref decimal arLimit)
        {
            //信用额度
            dynamic credit = dbContext.QueryFirstOrDefault(" SELECT ISNULL(Credit, -1) AS arlimit FROM Bas_Btype_Credit WHERE BID = @bid AND SID = @sid", new { bid, sid });
            if (credit != null)
            {
                arLimit = (decimal)credit.arlimit;
            }
            else { arLimit = -1; }

            //但互应收账款总额
            string sql = string.Empty;

            // The balance is ARTotal - APTotal - PreARTotal + PreAPTotal summed over the rows for
            // this bid and sid. For example, 500 - 100 - 50 + 20 = 370. The outer ISNULL turns an
            // empty sum into 0.
            sql += " SELECT  ISNULL(SUM(ISNULL(ARTotal, 0) - ISNULL(APTotal, 0) - ISNULL(PreARTotal, 0) ";
            if (TelriDor.Web.Config.UserConfigSetting.ArapTotalStatisticYFZG)
            {
                // When ArapTotalStatisticYFZG is on, GRIRTotal is also subtracted from the
                // balance.
                sql += " - ISNULL(GRIRTotal,0) ";
            }
            sql += " + ISNULL(PreAPTotal, 0)),0) AS araptotal ";
            sql += " FROM Main_BType_ARAPTotal ";
            sql += " WHERE BID = @bid ";
            sql += " AND SID = @sid ";

            credit = null;
            credit = dbContext.QueryFirstOrDefault(sql, new {bid,sid});
            if (credit != null)
            {
                // arapTotal is assigned from the dynamic row, and it is 0 when no row comes back.
                arapTotal = credit.araptotal;
            }
            else { arapTotal = 0; }
        }

        /// <summary>
        /// 验证应收款总额不能超过信用额度
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidArapTotal(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            decimal araptotal = 0;
            decimal arLimit = 0;
            AchieveARValue(dbContext, bill.GetValue<int>("bid", 0), bill.GetValue<int>("sid", 0), ref araptotal, ref arLimit);
            // The projected receivable is the bill total plus the current balance, minus the
            // amount received on the bill and the preference amount. For example, 1000 + 370 - 200
            // - 50 = 1120, which fails against a limit of 1000 unless over-credit posting is
            // allowed.
            decimal arTotal = bill.GetValue<decimal>("totalmoney", 0) + araptotal - bill.GetValue<decimal>("totalinmoney", 0) - bill.GetValue<decimal>("preferencemoney", 0);

            // Bill type 405 is controlled by LIMIT_BTYPEOT_OVERCREDITSALEPASS, and every other
            // type by LIMIT_OVER_CREDIT_SALEBILL_PASS. Both branches give the same message.
            if (bill.GetValue<int>("billtype", 0) != 405)
            {
                if (arLimit >= 0 && (arTotal> arLimit) && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS == false)
                {
                    msg = string.Format("单据【{0}】如果过账，那么对结算单位的应收金额（{1} 元）将超过他的信用额度（{2}）！", bill.GetValue<string>("billcode",string.Empty),arTotal.ToTotalDiaplay(),arLimit.ToTotalDiaplay());
                    return true;
                }
            }
            else
            {
                if (arLimit >= 0 && (arTotal > arLimit) && LimitSetting.LIMIT_BTYPEOT_OVERCREDITSALEPASS == false)
                {
                    msg = string.Format("单据【{0}】如果过账，那么对结算单位的应收金额（{1} 元）将超过他的信用额度（{2}）！", bill.GetValue<string>("billcode", string.Empty), arTotal.ToTotalDiaplay(), arLimit.ToTotalDiaplay());
                    return true;
                }
            }
            return false;
        }
       
        /// <summary>
        /// 验证单据的商品售价是否低于成本价
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidLowerCostPrice(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            string tableName = GetDetailTableName(dbContext, billtype);
            bool result = false;
            // Reads one row per detail line, joined to its product so that the product name and
            // costingmethod are available to the row-level check.
            string sql = "SELECT a.isgift,a.goodscostprice,a.discountprice,a.pid,b.fullname,b.costingmethod,a.kid FROM " + tableName + " a INNER JOIN Bas_Ptype b ON a.PID=b.PID WHERE BillNumberID=@billnumberid";
            var hashObjectList = dbContext.Select(sql, new SqlDbParameters().Add("@billnumberid", billnumberid));
            if (hashObjectList != null)
            {
                foreach (var hashobject in hashObjectList)
                {
                    // The first failing line ends the loop. Its message from the row-level
                    // overload is then prefixed with the bill code.
                    if (ValidLowerCostPrice(dbContext, hashobject.GetValue<bool>("isgift", false), hashobject.GetValue<decimal>("goodscostprice", 0), hashobject.GetValue<decimal>("discountprice",0), hashobject.GetValue<int>("pid", 0), hashobject.GetValue<int>("costingmethod", 0), hashobject.GetValue<string>("fullname", string.Empty), hashobject.GetValue<int>("kid", 0), ref msg))
                    {
                        msg = string.Format("单据【{0}】中" + msg, billcode);
                        return true;
                    }
                }
            }
            // result is never changed, so reaching this line always returns false.
            return result;
        }

        /// <summary>
        /// 销售价格验证（售价不允许低于成本价）
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="isgift">是否赠品</param>
        /// <param name="goodscostprice">商品成本价</param>
        /// <param name="discountprice">商品销售价</param>
        /// <param name="pid">商品ID</param>
        /// <param name="costingmethod">商品价格计算方式</param>
        /// <param name="fullname">商品名称</param>
        /// <param name="costprice">商品实际成本价</param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidLowerCostPrice(IDbContext dbContext,bool isgift, decimal goodscostprice, decimal discountprice, int pid,int costingmethod, string fullname,int kid, ref string msg,decimal costprice=-1)
        {
            msg = string.Empty;
            // Gift lines never fail the cost check.
            if (isgift)
            {
                return false;
            }
            // A costprice of -1 means no cost was passed in. The check then starts from the line's
            // goodscostprice and may replace it with the stock average below.
            if (costprice==-1)
            {
                costprice = goodscostprice;
                int cost = TelriDor.Web.Config.UserConfigSetting.Costing;
                // The stock average replaces the line cost when the global Costing setting is 0, 1
                // or 2, or when it is 4 and the product's costingmethod is 0, 1 or 2. In every
                // other case the stored goodscostprice is used.
                if((cost==0|| cost == 1 || cost == 2) ||(cost == 4 && (costingmethod == 0 || costingmethod == 1 || costingmethod == 2)))
                {
                    // The average is SUM(CostTotal)/SUM(QTY) over the main_GoodsStocks rows for
                    // this pid and kid. For example, 300 / 30 = 10. A zero total quantity is
                    // turned into NULL by the CASE, and ISNULL then gives 0. No matching rows also
                    // gives 0, so any non-negative price passes.
                    string sql = "SELECT TOP 1 CostPrice =\r\n"
                        + "                                                CAST(ISNULL((SUM(CostTotal)/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END),0)\r\n"
                        + "                                                AS NUMERIC(28,8)) FROM main_GoodsStocks WHERE pid=@pid AND kid=@kid";
                    var hashobject = dbContext.QueryFirstOrDefault(sql,new {pid=pid,kid=kid });
                    if (hashobject != null)
                    {
                        costprice = hashobject.CostPrice;
                    }
                }
            }
            // A price equal to the cost passes.
            if(discountprice>=costprice)
            {
                return false;
            }
            // 不允许低于成本价销售
            if (!LimitSetting.LIMIT_SALE_PRICEBELOWCOST)
            {
                // The sale price and the cost are each shown as "***" when the matching view
                // permission flag is off.
                msg = string.Format("商品【{0}】，售价{1}低于当前成本均价{2},请修改单价后过账！", fullname, LimitSetting.LIMIT_CHECKSALEPRICE ? discountprice.ToPriceDisplay() : "***", LimitSetting.LIMIT_CHECKCOSTPRICE ? costprice.ToPriceDisplay() : "***");
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 订单验证
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidOrderCustomerTotal(IDbContext dbContext, BillType billtype, long billnumberid, string billcode, ref string msg)
        {
            msg = string.Empty;
            string tableName = GetDetailTableName(dbContext, billtype); 
            string ordertype=string.Empty;
            // Only these four bill types are checked, and any other type passes at once. ordertype
            // is used only in the message.
            switch(billtype)
            {
                case BillType.BUY_VCHTYPE:
                    ordertype = "采购订单";
                    break;
                case BillType.SALE_VCHTYPE:
                    ordertype= "销售订单";
                    break;
                case (BillType)189:
                    ordertype = "销售订单";
                    break;
                case (BillType)190:
                    ordertype = "采购订单";
                    break;
                default:
                    return false;
            }
            //销售/采购订单
            string sql = "SELECT total,orderbillnumberid FROM " + tableName + " WHERE BillNumberID=@billnumberid AND OrderBillNumberID > 0";
            var hashObjectList = dbContext.Select(sql, new SqlDbParameters().Add("@billnumberid", billnumberid));
            if (hashObjectList != null)
            {
                sql = "SELECT (Deposit-TotalinMoney) as total FROM dbo.Bill_OrderIndex WHERE BillNumberID=@orderbillnumberid";
                foreach (var hashobject in hashObjectList)
                {
                    // Only whether the order header row exists matters here; the selected total is
                    // not read. A missing orderbillnumberid falls back to -1.
                    if (dbContext.SelectFirstRow(sql, new SqlDbParameters().Add("@orderbillnumberid", hashobject.GetValue<int>("orderbillnumberid", -1))) == null)
                    {
                        msg = string.Format("单据【{0}】关联{1}不存在，请确认后重试！", billcode,ordertype);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 单据收付款不可超过本单金额（付款不可超过进货单金额；收款付款不可超过销售单金额）
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckOutOfPayMoney(IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // Opening bills (isini=1), or a PaymentSreceived setting of 1, skip this check.
            if (bill.GetValue<int>("isini", 0) == 1 || UserConfigSetting.PaymentSreceived == 1)
            {
                return false;
            }
            List<int> billTypes = new List<int>();
            billTypes.Add(34);
            billTypes.Add(6);
            billTypes.Add(161);
            billTypes.Add(145);
            billTypes.Add(11);
            billTypes.Add(160);
            billTypes.Add(45);
            billTypes.Add(141);
            billTypes.Add((int)BillType.SALE_VCHTYPE);
            billTypes.Add((int)BillType.BUY_VCHTYPE);
            billTypes.Add(36);
            billTypes.Add(158);
            billTypes.Add(84);
            billTypes.Add(85);
            billTypes.Add(93);
            billTypes.Add(77);
            billTypes.Add(181);
            billTypes.Add(312);
            billTypes.Add(167);
            billTypes.Add(168);
            billTypes.Add(170);
            billTypes.Add(172);

            int billtype = bill.GetValue<int>("billtype", 0);
            // Only bill types in the list above are checked; any other type passes.
            if (billTypes.Contains(billtype))
            {
                string billcode = bill.GetValue<string>("billcode", string.Empty);
                // These amounts come from the n-prefixed fields, not the totalmoney and
                // totalinmoney fields that ValidArapTotal reads.
                decimal totalInMoney = bill.GetValue<decimal>("ntotalinmoney", 0);
                decimal totalMoney = bill.GetValue<decimal>("ntotalmoney", 0);
                decimal preferenceMoney = bill.GetValue<decimal>("npreferencemoney", 0);
                decimal totalfee = bill.GetValue<decimal>("ntotalfee", 0);//运费
                // The sign of the bill amount decides which way the limit runs. A positive bill
                // needs a received amount of 0 or more that does not exceed the bill, and a
                // negative bill is the mirror case.
                if (totalMoney >= 0)
                {
                    if (totalInMoney < 0)
                    {
                        msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！", billcode);
                        return true;
                    }
                    else if (billtype == (int)BillType.BUY_VCHTYPE || billtype == (int)BillType.SALE_VCHTYPE)
                    {
                        // 采购入库、销售单 不含运费
                        if (totalMoney - totalInMoney < 0)
                        {
                            msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，请确认后重试！", billcode);
                            return true;
                        }
                    }
                    else if (totalMoney - totalInMoney - preferenceMoney + totalfee < 0)
                    {
                        msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，请确认后重试！", billcode);
                        return true;
                    }
                }
                else
                {
                    // For a negative bill such as -500, any positive received amount fails
                    // straight away.
                    if (totalInMoney>0)
                    {
                        msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！", billcode);
                        return true;
                    }
                    else if (billtype == (int)BillType.BUY_VCHTYPE || billtype == (int)BillType.SALE_VCHTYPE)
                    {
                        // 采购入库、销售单 不含运费
                        if (totalMoney - totalInMoney > 0)
                        {
                            msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，请确认后重试！", billcode);
                            return true;
                        }
                    }
                    else if (totalMoney - totalInMoney - preferenceMoney + totalfee > 0)
                    {
                        msg = string.Format("单据【{0}】：系统控制单据上的收付款不能大于本单金额，请确认后重试！", billcode);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
