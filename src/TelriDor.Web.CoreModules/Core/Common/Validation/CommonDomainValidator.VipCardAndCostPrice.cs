/*
 * Validates member cards and cost prices while a bill is processed, querying the shared IDbContext
 * inside its current transaction and raising BillHandleResultException either to stop processing
 * or to ask the user for confirmation. CheckVipCardNo and CheckVipCz check the cards entered on a
 * bill against Bas_VipCard. CheckVipCz also checks the stored-value balance and whether the card
 * applies to the branch, using CheckVipCardApplyStype. AppendCostPriceToTable adds entries of the
 * same CostPriceEntity type that ValidateCostPrice sends as a table parameter to the
 * GP_ValidateCostPrice procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        public void CheckVipCardNo(int vipcardid, string billdate)
        {
            // A card id of zero or less means no card was entered, so nothing is checked.
            if (vipcardid>0)
	        {
                //判断会员卡是否有多套在使用
                SqlDbParameters pms = new SqlDbParameters();
                string sql = "SELECT ID FROM Bas_VipCard WHERE ID=@vipcardid AND Deleted=0 AND EndDate>=@vipbilldate";
                pms.Add("@vipcardid", vipcardid);
                pms.Add("@vipbilldate", billdate);
                // No row comes back if the card is missing, deleted, or its EndDate is earlier
                // than the bill date, and the first throw then lists all three causes.
                dynamic dtobj = IDbContext.QueryFirstOrDefault(sql, pms, IDbContext.Transaction);
                BillHandleResultException.ThrowError(dtobj == null || dtobj.Count == 0, "输入的会员卡无效，原因如下：\n\n1)卡号不存在\n\n2)该会员卡不是正常的启用状态\n\n3)单据日期不能大于会员卡的有效期\n\n请确认后重试！");
                BillHandleResultException.ThrowError(dtobj != null && dtobj.Count > 1, "输入的会员卡号不是唯一，请确认后重试！");
	        }
        }

        public void CheckVipCz(bool alertCZye, decimal ntotalinmoney
            ,List<ATypeDetailEntity> multAtype ,int aid ,int sid)
        {
            // A null or empty account list skips both checks.
            if (multAtype!=null && multAtype.Count>0)
            {
                // The balance check runs only when the bill has exactly one account line. With
                // several lines, only the branch check in the loop below runs.
                if (multAtype.Count == 1)
                {
                    ATypeDetailEntity item = multAtype[0];
                    // This test uses the aid parameter from the caller, while the loop below tests
                    // each item's own AID.
                    if (aid == 34 && !string.IsNullOrEmpty(item.VipCardCode))
                    {
                        //会员储值
                        SqlDbParameters p = new SqlDbParameters();
                        string sql = "SELECT TOP 1 BalanceChargeMoney FROM Bas_VipCard WHERE VipCardCode=@vipcardno AND Deleted=0 AND IsValueCard=1";
                        p.Add("@vipcardno", item.VipCardCode);
                        dynamic czObg = IDbContext.QueryFirstOrDefault(sql, p, IDbContext.Transaction);
                        string errMsg = "输入的会员卡无效，原因如下：    \n\n1)该会员卡不是会员储值卡    \n\n2)卡号不存在   \n\n3)该会员卡不是正常的启用状态    \n\n请确认后重试！\t\n";
                        BillHandleResultException.ThrowError(czObg == null
                            , errMsg);

                        BillHandleResultException.ThrowError(ntotalinmoney<0, "账户选择了『会员储值』，实收或实付金额不能为负数，请确认后重试！");
                        // For example, with alertCZye true, a total of 120 against a balance of
                        // 100 throws. With alertCZye false, only the negative-amount check
                        // applies.
                        BillHandleResultException.ThrowError(alertCZye && ntotalinmoney > (decimal)czObg.BalanceChargeMoney
                            , "该会员卡的会员储值余额不够支付，请调整支付方式！");
                    }
                }

                foreach (ATypeDetailEntity item in multAtype)
                {
                    // Every stored-value line that has a member id is checked against branch sid,
                    // so one failing card stops the whole bill.
                    if (item.AID == 34 && item.VipId>0)
                    {
                        //会员储值
                        bool ifPass = CheckVipCardApplyStype(item.VipId, sid, 0);

                        string stypeName = string.Empty;
                        // The branch name is looked up only when the check fails, because it is
                        // needed only for the error message. On success stypeName stays empty and
                        // no error is raised.
                        if (!ifPass)
                        {
                             SqlDbParameters stypePms = new SqlDbParameters();
                             stypePms.Add("@sid", sid);
                             dynamic dtSType = IDbContext.QueryFirstOrDefault("SELECT FullName FROM dbo.Bas_SType WHERE SID=@sid", stypePms, IDbContext.Transaction);
                             stypeName = dtSType.FullName;
                        }
                        string errMsgSType=string.Format("收款账户中的会员卡【{0}】不适用于分支机构【{1}】，请确认后重试！"
                            , item.VipCardCode, stypeName);
                            BillHandleResultException.ThrowError(!ifPass,errMsgSType);
                    }
                }
            }
        }

        public void AppendCostPriceToTable(List<CostPriceEntity> costpriceDt, int kid, int pid
            , string producedate, string validdate, int itemid, string goodsnumber, int cargoid,int inorout)
        {
            // The new entry is appended to the caller's list, and nothing is validated here.
            CostPriceEntity item = new CostPriceEntity();
            item.KID = kid;
            item.PID = pid;
            item.ProduceDate = producedate.AsEmptyIfNull();
            item.ValidDate = validdate.AsEmptyIfNull();
            item.ItemID = itemid;
            item.GoodsNumber = goodsnumber.AsEmptyIfNull();
            item.CargoID = cargoid;
            item.InOrOut = inorout;
            costpriceDt.Add(item);
        }

        /// <summary>
        /// 检验审核单的成本价是否都正常
        /// </summary>
        public void ValidateCostPrice(List<CostPriceEntity> costpricedetails
             ,long billnumberid
            , BillType billtype, int sid, string billdate)
        {
            // Only bills that BillTypesHelper.IfKoutBill accepts, and that have at least one cost
            // price row, are sent to the procedure.
            if (costpricedetails != null && costpricedetails.Count() > 0
                 && BillTypesHelper.IfKoutBill(billtype))
            {
                SqlDbParameters pms = new SqlDbParameters();
                pms.Add("@BillNumberID", billnumberid);
                pms.Add("@BillType", (int)billtype);
                pms.Add("@datBillDate", billdate);
                pms.Add("@SID", sid);
                pms.Add("@costpriceDT", costpricedetails.ToDataTable());
                DataTable[] result = IDbContext.ExecuteProcedureEx("GP_ValidateCostPrice", pms, IDbContext.Transaction);
                if (result != null && result.Count() > 0)
                {
                    // Without the cost price input setting, any row in the first result table
                    // blocks posting outright, with no confirmation offered.
                    if (!TelriDor.Web.Config.LimitSetting.LIMIT_INPUT_COSTPRICE
                        && result[0].Rows.Count > 0)
                    {
                        BillHandleResultException.ThrowError("单据中商品没有成本单价，或成本单价小于0，且您没有录入成本价的权限，不能过账！");
                    }
                    else
                    {
                        // For these four bill types, result[1] is read as well as result[0], so
                        // the procedure must return at least two tables. All tables are passed
                        // back for confirmation.
                        if (billtype == BillType.Grasp_Bill_AdjustMoreMore || billtype == BillType.Grasp_Bill_CheckMoreMore
                            || billtype == BillType.PACKET_VCHTYPE || billtype == BillType.Grasp_Bill_AdjustSingle)
                        {
                            if (result[0].Rows.Count > 0 || result[1].Rows.Count > 0)
                            {
                                BillHandleResultException.ThrowConfirmWithDt(true
                                    , string.Empty, MsgType.WithBillConfirm, result);
                            }
                        }
                        else
                        {
                            // For other bill types, only the first table's rows go back for
                            // confirmation.
                            if (result[0].Rows.Count > 0)
                            {
                                BillHandleResultException.ThrowConfirmWithDt(true,
                                    string.Empty, MsgType.WithBillConfirm, result[0]);
                            }
                        }
                    }
                }
            }
        }

    }
}
