/*
 * Validates draft bills in a batch before they are posted, with one private check for each area of
 * a bill: settlement details, department, handler, branch, fees, stock, business unit and
 * settlement accounts. Each check takes the database context and the bill's row as an IHashObject
 * and clears msg first. It returns true with a message when the bill fails and false when it
 * passes. All queries run in dbContext.Transaction. Scope checks read the operator from
 * SessionManager.EID and table functions, and some checks are switched by UserConfigSetting.
 * CheckAType sends a bill to CheckSingleAtype or CheckMultAtype, and CheckSingleAtype hands
 * account 34 on to CheckMultAtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using System.Data;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {
        /// <summary>
        /// 业务过账批量使用
        /// 检测相应单据结算明细的单据未结算金额是否大于结算明细的未结算金额
        /// </summary>
        /// <param name="moneybillnumberid"></param>
        /// <param name="dbContext"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool GetBillCompleteTotal(IDbContext dbContext, long moneybillnumberid, string billcode, DateTime billtime,
            BillType billtype, int dealbid, ref string msg)
        {
            // Cleared first so that a passing bill leaves the caller with an empty message and not
            // one from a previous bill.
            msg = string.Empty;

            // DISTINCT makes each goods bill settled by this money bill come back once, so each is
            // checked once even if it has several settlement rows.
            string sql = " SELECT DISTINCT GoodsBillNumberID,BillType FROM  Bill_CompleteTotal WHERE MoneyBillNumberID=@billnumberid ";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", moneybillnumberid);

            // Reads through the caller's transaction so the query runs in the same transaction as
            // the posting work.
            IHashObjectList list = dbContext.Select(sql, parameters, dbContext.Transaction, null, CommandType.Text);

            if (list != null && list.Count > 0)
            {
                foreach (IHashObject temp in list)
                {
                    // The index table is chosen from each goods bill's own type by
                    // BillIndexHelper, and the row is matched on both number and type.
                    sql = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", BillIndexHelper.GetIndexTableName((BillType)temp.GetValue<int>("billtype", 0)));
                    parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", temp.GetValue<int>("goodsbillnumberid", 0));
                    parameters.Add("@billtype", (BillType)temp.GetValue<int>("billtype", 0));
                    IHashObject bill = dbContext.SelectFirstRow(sql.ToString(), parameters, dbContext.Transaction, null, CommandType.Text);
                    //Bill_CompleteTotal表中计算出来的nocompletetotal与bill_*index表中的nocompletetotal可能有误差，需要精确
                    string billcod = bill.GetValue<string>("billcode", string.Empty);
                    // Each amount takes the n-prefixed column when the index row has it and falls
                    // back to the plain column otherwise, so index tables without n-columns still
                    // give values.
                    decimal ntotalmoney = bill.ContainsKey("ntotalmoney") ? bill.GetValue<decimal>("ntotalmoney", 0M) : bill.GetValue<decimal>("totalmoney", 0M);
                    decimal ntotalinmoney = bill.ContainsKey("ntotalinmoney") ? bill.GetValue<decimal>("ntotalinmoney", 0M) : bill.GetValue<decimal>("totalinmoney", 0M);
                    decimal npreferencemoney = bill.ContainsKey("npreferencemoney") ? bill.GetValue<decimal>("npreferencemoney", 0M) : bill.GetValue<decimal>("preferencemoney", 0M);
                    decimal ncompletetotal = bill.ContainsKey("ncompletetotal") ? bill.GetValue<decimal>("ncompletetotal", 0M) : bill.GetValue<decimal>("completetotal", 0M);
                    decimal nchargeofftotal = bill.ContainsKey("nchargeofftotal") ? bill.GetValue<decimal>("nchargeofftotal", 0M) : bill.GetValue<decimal>("chargeofftotal", 0M);

                    // Draft=1 keeps only settlement rows that belong to draft money bills. The
                    // join to bill_arapindex supplies each money bill's code and dealbid for
                    // matching against the batch.
                    sql = " SELECT ISNULL(a.nCompleteTotal,0) as ncompletetotal,ISNULL(a.CompleteTotal,0) as completetotal,a.MoneyBillNumberID,b.billcode,b.dealbid FROM  Bill_CompleteTotal a join bill_arapindex b on a.moneybillnumberid=b.billnumberid WHERE a.GoodsBillNumberID=@billnumberid AND a.BillType=@billtype AND a.Draft=1 ";

                    parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", temp.GetValue<int>("goodsbillnumberid", 0));
                    parameters.Add("@billtype", (BillType)temp.GetValue<int>("billtype", 0));

                    IHashObjectList detaillist = dbContext.Select(sql, parameters, dbContext.Transaction, null, CommandType.Text);
                    decimal totalcompletetotal = 0M;
                    decimal noncompletetotal = 0m;
                    // Only batch entries dated on or before billtime are kept, so settlements from
                    // later bills in the batch do not count against this one.
                    IList<BillBatchPassInfoDetail> list1 = billInfoDto.BillInfos.Where(i => i.BillTime <= billtime).ToList();
                    if (detaillist != null && detaillist.Count > 0)
                    {
                        foreach (IHashObject temp1 in detaillist)
                        {
                            // A detail row counts when its money bill code is in list1, that batch
                            // entry's type equals the billtype argument, and the row's dealbid
                            // equals the dealbid argument. The type compared is the current money
                            // bill's type, not the type in temp.
                            if (list1.Where(i => i.BillCode == temp1.GetValue<string>("billcode", string.Empty) && i.BillType == billtype && dealbid == temp1.GetValue<int>("dealbid", 0)).Count() > 0)
                            {
                                // totalcompletetotal sums the n-column and noncompletetotal sums
                                // the plain column. The bill type check below decides which of the two is compared.
                                totalcompletetotal += temp1.GetValue<decimal>("ncompletetotal", 0);
                                noncompletetotal += temp1.GetValue<decimal>("completetotal", 0);
                            }
                        }
                    }
                    if (billtype == BillType.QP_VIP_CZMONEY_VCHTYPE || billtype == BillType.QP_VIP_PLADDMONEY_VCHTYPE)
                    {
                        //过账账户类型只有这两个，因为先收现款，而且这两种一定是收或者付，没有另外的账户类型
                        totalcompletetotal = noncompletetotal;
                    }
                    // Outstanding amount = |ntotalmoney − (ntotalinmoney + ncompletetotal +
                    // npreferencemoney + nchargeofftotal)|. Example: total 1000, received 300,
                    // settled 200, discount 50, charge-off 0 gives 450 outstanding. Matched batch
                    // settlements of 500 exceed that, so the bill fails. The absolute value lets
                    // bills with negative totals be compared by size.
                    if (Math.Abs(ntotalmoney - (ntotalinmoney + ncompletetotal + npreferencemoney + nchargeofftotal)) < totalcompletetotal)
                    {
                        msg = string.Format("单据编号【{0}】结算明细中的单据【{1}】存在结算金额大于未结算金额的明细，不能过账！", billcode, billcod);
                        // Stops at the first goods bill that is over-settled, so later goods bills
                        // of the same money bill are not examined.
                        return true;
                    }
                }
            }
            // Reached when the money bill has no settlement rows or every goods bill stays within
            // its outstanding amount.
            return false;
        }
        /// <summary>
        /// 检测多往来单位信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckCid(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            return false;
        }
        /// <summary>
        /// 检测部门信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckDType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // With the department-required setting on, a did of zero or less fails here, before
            // the scope query runs.
            if (UserConfigSetting.BillNeedDepartment)
            {
                if (bill.GetValue<int>("did", 0) <= 0)
                {
                    msg = string.Format("单据编号【{0}】没有填写部门！", bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            // The scope query runs whatever the setting is. The bill passes only if
            // F_GetManDetailDType for the operator returns a row with this DID and a TypeID other
            // than '00000'.
            string sql = "SELECT TOP 1 1 FROM F_GetManDetailDType(@eid) WHERE TypeID<>'00000' AND DID=@did";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@did", bill.GetValue<int>("did", 0));
            parameters.Add("@eid", SessionManager.EID);
            // No row means the department is unknown or outside the operator's scope, and both
            // cases give the same message.
            if (dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction) == null)
            {
                msg = string.Format("单据编号【{0}】的部门无效，或者该部门不在您的管辖范围内！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测经手人信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckEType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // eid 2 is tested before the empty check and rejected with the super-user message.
            if (bill.GetValue<int>("eid", 0) == 2)
            {
                msg = string.Format("单据编号【{0}】经手人不能是超级用户！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            // A zero or negative eid means no handler was entered on the draft.
            if (bill.GetValue<int>("eid", 0) <= 0)
            {
                msg = string.Format("单据编号【{0}】的草稿未填写经手人！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            // The handler must appear in F_GetManDetailEType for the current operator with a
            // TypeID other than '00001'.
            string sql = "SELECT 1 FROM F_GetManDetailEType(@operatorid) WHERE TypeID<>'00001' AND eid=@eid";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@eid", bill.GetValue<int>("eid", 0));
            parameters.Add("@operatorid", SessionManager.EID);
            if (dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction) == null)
            {
                msg = string.Format("单据编号【{0}】的经手人不是一个有效的内部职员，或者该职员不在您的管辖范围内！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测分支机构信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckSType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // A negative sid skips every branch check, so the bill passes.
            if (bill.GetValue<int>("sid", 0) >= 0)
            {
                // Branch checks apply only when IfSType is on. Otherwise any non-negative sid
                // passes.
                if (UserConfigSetting.IfSType)
                {
                    if (bill.GetValue<int>("sid", 0) == 0)
                    {
                        msg = string.Format("单据【{0}】必须填写分支机构信息，请确认后重试！", bill.GetValue<string>("billcode", string.Empty));
                        return true;
                    }
                    else if (bill.GetValue<int>("sid", 0) > 0)
                    {
                        // A positive sid must appear in the operator's branch scope from
                        // F_GetManDetailSType.
                        string sql = "SELECT TOP 1 1 FROM F_GetManDetailSType(@eid) WHERE sid=@sid";
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@sid", bill.GetValue<int>("sid", 0));
                        parameters.Add("@eid", SessionManager.EID);
                        if (dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction) == null)
                        {
                            // Used only to put the branch name in the message. If Bas_SType has no
                            // such sid, the name part of the message is empty.
                            sql = "SELECT fullname FROM Bas_SType WHERE sid=@sid ";
                            parameters = new SqlDbParameters();
                            parameters.Add("@sid", bill.GetValue<int>("sid", 0));
                            IHashObject stype = dbContext.SelectFirstRow(sql.ToString(), parameters, dbContext.Transaction);
                            msg = string.Format("单据【{0}】中[ {1} ] 不是一个有效的分支机构，或者该分支机构不在您的管辖范围内！", bill.GetValue<string>("billcode", string.Empty), stype == null ? string.Empty : stype.GetValue<string>("fullname", string.Empty));
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 检查费用金额是否大于实付金额
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckFee(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // Only bills with feepaytype 0 are examined, and every other pay type passes.
            if (bill.GetValue<int>("feepaytype", 0) == 0)
            {
                string sql = "select TOP 1 BillnumberID,BillType,TotalInMoney,TotalFee from Bill_FeeAccount where BillnumberID=@BillnumberID and BillType=@BillType";
                SqlDbParameters par = new SqlDbParameters();
                par.Add("@BillnumberID", (int)bill.GetValue<int>("billnumberid", 0));
                par.Add("@BillType", (int)bill.GetValue<int>("billtype", 0));
                IHashObject DBfeeAccountBill = dbContext.SelectFirstRow(sql, par, dbContext.Transaction);
                // Fails when a fee account row exists, its paid amount is positive, and total fee
                // minus paid amount is below zero. Example: fee 80 and paid 100 give −20, so the
                // bill fails. Both amounts are read as int.
                if (DBfeeAccountBill != null && DBfeeAccountBill.GetValue<int>("totalinmoney", 0) > 0 && DBfeeAccountBill.GetValue<int>("totalfee", 0) - DBfeeAccountBill.GetValue<int>("totalinmoney", 0) < 0)
                {
                    msg = string.Format("单据编号【{0}】代客垫付，费用金额合计-费用实付金额，不能为负!", bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检测仓库信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckStock(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            BillType billtype = (BillType)bill.GetValue<int>("billtype", 0);
            int kid = 0;
            // The warehouse id is taken from koutid first, then kinid, then kid. A column is used
            // only when it is present in the row and non-zero. The key test stops a column the row
            // lacks from being read.
            if (((IDictionary<string, object>)bill).Keys.Contains("koutid") && bill.GetValue<int>("koutid", 0) != 0)
            {
                kid = bill.GetValue<int>("koutid", 0);
            }
            else if (((IDictionary<string, object>)bill).Keys.Contains("kinid") && bill.GetValue<int>("kinid", 0) != 0)
            {
                kid = bill.GetValue<int>("kinid", 0);
            }
            else if (((IDictionary<string, object>)bill).Keys.Contains("kid") && bill.GetValue<int>("kid", 0) != 0)
            {
                kid = bill.GetValue<int>("kid", 0);
            }
            // A missing warehouse is an error only for bill types that BillTypesHelper says carry
            // stock.
            if (kid == 0 && BillTypesHelper.IfHaveStock(billtype))
            {
                msg = string.Format("单据【{0}】仓库不能为空！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查是否填写往来单位
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckBType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // A bid of 0 fails only when BillTypesHelper says this bill type needs a business
            // unit.
            if (bill.GetValue<int>("bid", 0) == 0)
            {
                if (BillTypesHelper.IfHaveBType(((BillType)bill.GetValue<int>("billtype", 0))))
                {
                    msg = string.Format("单据【{0}】往来单位不能为空！", bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检测往来单位遗漏
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckBTypeAll(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            BillType billtype = (BillType)bill.GetValue<int>("billtype", 0);
            int bid = bill.GetValue<int>("bid", 0);
            // Runs only when the BtypeAll setting is off and the bill type is one that
            // IfNotBTypeAllBill selects. Otherwise the bill passes.
            if (!UserConfigSetting.BtypeAll)
            {
                if (BillTypesHelper.IfNotBTypeAllBill(billtype))
                {
                    string sql = "";
                    // sonnum = 0 matches only leaf business units, so a bid that is a parent node,
                    // or that does not exist, returns no row.
                    sql = "select top 1 isclient from Bas_BType where sonnum = 0 and bid = @bid";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@bid", bid);

                    IHashObject data = dbContext.SelectFirstRow(sql, parameters,dbContext.Transaction);
                    if (data == null)
                    {
                        msg = string.Format("单据【{0}】中往来单位不正确，请修改后再过账！", bill.GetValue<string>("billcode", string.Empty));
                        return true;
                    }
                    // Client-type bills need isclient 1 and supplier-type bills need isclient 2.
                    // The client test runs first, so its message wins if both apply.
                    if (BillTypesHelper.IfClientBill(billtype) && data.GetValue<int>("isclient", 0) != 1)
                    {
                        msg = string.Format("单据【{0}】中往来单位不是客户类型，请修改后再过账！", bill.GetValue<string>("billcode", string.Empty));
                        return true;
                    }
                    if (BillTypesHelper.IfSupplierBill(billtype) && data.GetValue<int>("isclient", 0) != 2)
                    {
                        msg = string.Format("单据【{0}】中往来单位不是供货商类型，请修改后再过账！", bill.GetValue<string>("billcode", string.Empty));
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 检测结算账户信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckAType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // An ifmulaccount of 0 selects the single-account check. Any other value reads the
            // multi-account rows.
            if (bill.GetValue<int>("ifmulaccount", 0) == 0)
            {
                return CheckSingleAtype(dbContext, bill, ref msg);
            }
            else
            {
                return CheckMultAtype(dbContext, bill, ref msg);
            }
        }
        /// <summary>
        /// 检测结算账户信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckSingleAtype(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            //转入账户使用多账户类型
            if (bill.GetValue<int>("aid", 0) == 34)
            {
                return CheckMultAtype(dbContext, bill, ref msg);
            }
            // Account checks run only when the received amount is non-zero or the bill type is
            // 158. Any other bill passes with no account lookup.
            if (bill.GetValue<decimal>("ntotalinmoney", 0M) != 0M
                || bill.GetValue<int>("billtype", 0) == 158)
            {
                // The first lookup only confirms that the account exists and gets its full name
                // for later messages.
                string sql = "select top 1 fullname from ac_items where aid=@aid ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@aid", bill.GetValue<int>("aid", 0));
                IHashObject account = dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction);
                if (account == null)
                {
                    msg = string.Format("单据【{0}】中所填写的账户不是一个有效的账户，或者该账户不在您的管辖范围内！", bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }
                string fullName = Convert.ToString(account.GetValue<string>("fullname", string.Empty));
                // The account must be in the operator's account list from F_LineA, or be the
                // PrePay or PreGet account. Those two ids are joined into the SQL text, not passed
                // as parameters.
                sql = "SELECT TOP 1 1 FROM Ac_Items WHERE AID=@aid AND (AID IN (SELECT AID FROM  F_LineA(@eid)) OR AID=" + AccountStr.PrePay + "  OR AID=" + AccountStr.PreGet + ")";
                if (bill.GetValue<int>("billtype", 0) == (int)BillType.GATHERING_VCHTYPE
                    || bill.GetValue<int>("billtype", 0) == (int)BillType.PAYMENT_VCHTYPE
                    || bill.GetValue<int>("billtype", 0) == (int)BillType.PREGATHER_VCHTYPE
                    || bill.GetValue<int>("billtype", 0) == (int)BillType.PREPAY_VCHTYPE)
                {
                    // Gathering, payment, pre-gather and pre-pay bills may also use the
                    // MemberStorage account.
                    sql = "SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND (aid IN (SELECT aid FROM  F_LineA(@eid)) OR aid=" + AccountStr.PrePay + " OR aid=" + AccountStr.PreGet + " OR aid="
                        + AccountStr.MemberStorage + ")";
                }
                parameters = new SqlDbParameters();
                parameters.Add("@aid", bill.GetValue<int>("aid", 0));
                parameters.Add("@eid", SessionManager.EID);
                if (dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction) == null)
                {
                    // The placeholders are numbered so the bill code, passed second, appears first
                    // in the text.
                    msg = string.Format("单据【{1}】中所填写的账户 [ {0} ] 不是一个有效的账户，或者该账户不在您的管辖范围内！", fullName, bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }

                // A gathering bill paid into a non-cash account may not receive more than total
                // minus discount. Example: total 500 and discount 20 allow 480. Receiving 490 into
                // a non-cash account fails, while a cash account is not limited.
                if (bill.GetValue<int>("billtype", 0) == (int)BillType.GATHERING_VCHTYPE
                    && bill.GetValue<decimal>("ntotalmoney", 0M) - bill.GetValue<decimal>("npreferencemoney", 0M) < bill.GetValue<decimal>("ntotalinmoney", 0M)
                    && !AccountStr.Cashs.Contains(bill.GetValue<int>("aid", 0)))
                {
                    msg = string.Format("单据【{0}】中[{1}]的收款金额不能大于单据金额！", bill.GetValue<string>("billcode", string.Empty), fullName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测结算账户信息
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckMultAtype(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            IList<ATypeDetail> accounts = new List<ATypeDetail>();
            // Account rows are loaded only when aid is -99999, ifmulaccount is non-zero, or aid is
            // the MemberStorage account. In every other case accounts stays empty and the method
            // returns false below.
            if (bill.GetValue<int>("aid", 0) == -99999 || bill.GetValue<int>("ifmulaccount", 0) != 0 || bill.GetValue<int>("aid", 0) == AccountStr.MemberStorage)
            {
                // The LEFT JOIN keeps rows with no VIP card, which get an empty card code. The
                // inner join to ac_items drops rows whose aid has no account item. ORDER BY a.ID
                // makes the checks, and so the reported row, follow entry order.
                string sql = @" SELECT a.aid,c.fullname AS afullname,a.vipid,ISNULL(b.VipCardCode,'') AS vipcardcode,a.ntotalinmoney  FROM Bill_MulAccount a LEFT JOIN dbo.Bas_VipCard b ON a.VipID=b.ID  JOIN ac_items c ON a.aid=c.aid  WHERE A.BillNumberId=@billnumberid and a.billtype=@billtype ORDER BY a.ID ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", bill.GetValue<int>("billnumberid", 0));
                parameters.Add("@billtype", bill.GetValue<int>("billtype", 0));

                IHashObjectList data = dbContext.Select(sql, parameters, dbContext.Transaction);
                foreach (IHashObject temp in data)
                {
                    ATypeDetail aTypeInfos = new ATypeDetail()
                    {
                        AID = Convert.ToInt32(temp.GetValue<int>("aid", 0)),
                        VipId = Convert.ToInt32(temp.GetValue<int>("vipid", 0)),
                        VipCardCode = Convert.ToString(temp.GetValue<string>("vipcardcode", string.Empty)),
                        NTotalInMoney = Convert.ToDecimal(temp.GetValue<decimal>("ntotalinmoney", 0)),
                        AFullName = Convert.ToString(temp.GetValue<string>("afullname", string.Empty))
                    };
                    accounts.Add(aTypeInfos);
                }
            }
            // With no account rows there is nothing to validate, so the bill passes.
            if (accounts == null || accounts.Count() == 0)
            {
                return false;
            }

            // Uses the same gate as the single-account check: non-zero received amount or bill
            // type 158.
            if (bill.GetValue<decimal>("ntotalinmoney", 0M) != 0M
                || bill.GetValue<int>("billtype", 0) == 158)
            {
                decimal otherAccountMoney = 0m;
                foreach (ATypeDetail temp in accounts)
                {
                    // Each non-cash row of a gathering bill is checked on its own against total
                    // minus discount, before the combined check after the loop.
                    if (bill.GetValue<decimal>("ntotalmoney", 0M) - bill.GetValue<decimal>("npreferencemoney", 0M) < temp.NTotalInMoney &&
                        bill.GetValue<int>("billtype", 0) == (int)BillType.GATHERING_VCHTYPE
                        && !AccountStr.Cashs.Contains(temp.AID))
                    {
                        msg = string.Format("单据【{0}】中[{1}]的收款金额不能大于单据金额！", bill.GetValue<string>("billcode", string.Empty), temp.AFullName);
                        return true;
                    }
                    //会员储值账户时验证卡号是否有效
                    if (temp.AID == AccountStr.MemberStorage && temp.VipId > 0
                           && CheckVipCardNo(dbContext, temp.VipId, bill.GetValue<string>("billdate", string.Empty), bill.GetValue<string>("billcode", string.Empty), ref msg))
                    {
                        return true;
                    }
                    // Non-cash amounts are summed here for the combined limit checked after the
                    // loop.
                    if (!(AccountStr.Cashs.Contains(temp.AID)))
                    {
                        otherAccountMoney += temp.NTotalInMoney;
                    }
                    // Uses the same scope rule as the single-account check, applied to each row's
                    // own account: F_LineA list, PrePay or PreGet, plus MemberStorage for the four
                    // payment-type bills.
                    string sql = "SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND (aid IN (SELECT aid FROM  F_LineA(@eid)) OR aid=" + AccountStr.PrePay + " OR aid="
                        + AccountStr.PreGet + ")";
                    if (bill.GetValue<int>("billtype", 0) == (int)BillType.GATHERING_VCHTYPE
                        || bill.GetValue<int>("billtype", 0) == (int)BillType.PAYMENT_VCHTYPE
                        || bill.GetValue<int>("billtype", 0) == (int)BillType.PREGATHER_VCHTYPE
                        || bill.GetValue<int>("billtype", 0) == (int)BillType.PREPAY_VCHTYPE)
                    {
                        sql = "SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND (aid IN (SELECT aid FROM  F_LineA(@eid)) OR aid=" + AccountStr.PrePay + " OR aid="
                       + AccountStr.PreGet + " OR aid=" + AccountStr.MemberStorage + ")";
                    }
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@aid", temp.AID);
                    parameters.Add("@eid", SessionManager.EID);
                    if (dbContext.SelectFirstRow(sql, parameters, dbContext.Transaction) == null)
                    {
                        msg = string.Format("单据【{0}】中所填写的账户 [ {1} ] 不是一个有效的账户，或者该账户不在您的管辖范围内！", bill.GetValue<string>("billcode", string.Empty), temp.AFullName);

                        return true;
                    }
                }
                // Non-cash rows that each pass can still fail together. Example: total 1000,
                // discount 0, and two card rows of 600 and 500 each stay under 1000, but their sum
                // of 1100 exceeds it.
                if ((bill.GetValue<int>("billtype", 0) == (int)BillType.GATHERING_VCHTYPE)
                    && otherAccountMoney > (bill.GetValue<decimal>("ntotalmoney", 0M) - bill.GetValue<decimal>("npreferencemoney", 0M)))
                {
                    msg = string.Format("单据【{0}】中除现金外其他收款总金额不能大于单据金额！", bill.GetValue<string>("billcode", string.Empty));
                    return true;
                }
            }
            return false;
        }
    }
}
