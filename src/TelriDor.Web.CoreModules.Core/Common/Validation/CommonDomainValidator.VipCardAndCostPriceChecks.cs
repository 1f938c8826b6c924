/*
 * Adds VIP card checks and cost-price checks to the validator, and every query runs through
 * DbContext inside its current transaction. CheckVipCardNo and CheckVipCz read card rows to decide
 * whether a card may be used on a bill. AppendCostPriceToTable builds the rows that
 * ValidateCostPrice later sends to a stored procedure. That procedure's result sets either stop
 * posting or are raised as a confirmation that carries the data.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

#endregion

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    ///     通用领域验证器
    /// </summary>
    public partial class CommonDomainValidator
    {
        /// <summary>
        ///     检查会员卡
        /// </summary>
        public void CheckVipCardNo(int vipcardid, string billdate)
        {
            // A card ID of zero or less means no card was given, so no query runs.
            if (vipcardid > 0)
            {
                // A card whose EndDate is before the bill date returns no row, so it is reported
                // as invalid together with missing or deleted cards.
                const string sql = @"SELECT ID FROM Bas_VipCard WHERE ID=@vipcardid AND Deleted=0 AND EndDate>=@vipbilldate";
                var cmdParams = new SqlDbParameters();
                cmdParams.Add("@vipcardid", vipcardid);
                cmdParams.Add("@vipbilldate", billdate);
                var o = DbContext.QueryFirstOrDefault(sql, cmdParams, DbContext.Transaction);
                // An empty result and a result with more than one entry are rejected by separate
                // checks with separate messages.
                BillHandleResultException.ThrowError((o == null) || (o.Count == 0),
                      "输入的会员卡无效，原因如下：\n\n1)卡号不存在\n\n2)该会员卡不是正常的启用状态\n\n3)单据日期不能大于会员卡的有效期\n\n请确认后重试！");
                BillHandleResultException.ThrowError((o != null) && (o.Count > 1), "输入的会员卡号不是唯一，请确认后重试！");
            }
        }

        /// <summary>
        ///     检查会员储值余额
        /// </summary>
        public void CheckVipCz(bool alertCZye, decimal ntotalinmoney, List<ATypeDetailEntity> multAtype, int aid, int sid)
        {
            if (multAtype != null && multAtype.Count > 0)
            {
                // The balance check runs only when there is exactly one payment line, while the
                // branch check below runs for every line.
                if (multAtype.Count == 1)
                {
                    ATypeDetailEntity row = multAtype[0];
                    // The account type comes from the aid parameter, not from row.AID, and the
                    // card is looked up by its code.
                    if (aid == (int) RootAType.VIPCard && !string.IsNullOrEmpty(row.VipCardCode))
                    {
                        const string sql = @"SELECT TOP 1 BalanceChargeMoney FROM Bas_VipCard WHERE VipCardCode=@vipcardno AND Deleted=0 AND IsValueCard=1";
                        var cmdParams = new SqlDbParameters();
                        cmdParams.Add("@vipcardno", row.VipCardCode);
                        var o = DbContext.QueryFirstOrDefault(sql, cmdParams, DbContext.Transaction);
                        string tipMsg = "输入的会员卡无效，原因如下：    \n\n1)该会员卡不是会员储值卡    \n\n2)卡号不存在   \n\n3)该会员卡不是正常的启用状态    \n\n请确认后重试！\t\n";
                        BillHandleResultException.ThrowError((o == null), tipMsg);
                        // The null check comes before the balance comparison that reads
                        // o.BalanceChargeMoney, and a negative amount is rejected whatever
                        // alertCZye is.
                        BillHandleResultException.ThrowError((ntotalinmoney < 0), "账户选择了『会员储值』，实收或实付金额不能为负数，请确认后重试！");
                        // With a balance of 100 and an amount of 120, this fails only when
                        // alertCZye is true.
                        BillHandleResultException.ThrowError((alertCZye && (ntotalinmoney > (decimal) o.BalanceChargeMoney)),
                              "该会员卡的会员储值余额不够支付，请调整支付方式！");
                    }
                }
                foreach (var row in multAtype)
                {
                    if (row.AID == (int) RootAType.VIPCard && row.VipId > 0)
                    {
                        // The branch's FullName is read only when the card does not apply, and it
                        // is used only in the message.
                        bool b = CheckVipCardApplyStype(row.VipId, sid, 0);
                        string name = string.Empty;
                        if (!b)
                        {
                            var stypeParams = new SqlDbParameters();
                            stypeParams.Add("@sid", sid);
                            dynamic o = DbContext.QueryFirstOrDefault("SELECT FullName FROM dbo.Bas_SType WHERE SID=@sid", stypeParams, DbContext.Transaction);
                            name = o.FullName;
                        }
                        string sMsg = string.Format("收款账户中的会员卡【{0}】不适用于分支机构【{1}】，请确认后重试！", row.VipCardCode, name);
                        BillHandleResultException.ThrowError((b == false), sMsg);
                    }
                }
            }
        }

        /// <summary>
        ///     添加成本价明细到数据表中
        /// </summary>
        public void AppendCostPriceToTable(List<CostPriceEntity> costpriceDt, long kid, long pid, string producedate, string validdate, int itemid, string goodsnumber, int cargoid, int inorout)
        {
            // Only the two dates and the goods number go through AsEmptyIfNull, and the IDs and
            // flags are stored as given.
            costpriceDt.Add(new CostPriceEntity
                                  {
                                      KID = kid,
                                      PID = pid,
                                      ProduceDate = producedate.AsEmptyIfNull(),
                                      ValidDate = validdate.AsEmptyIfNull(),
                                      ItemID = itemid,
                                      GoodsNumber = goodsnumber.AsEmptyIfNull(),
                                      CargoID = cargoid,
                                      InOrOut = inorout
                                  });
        }

        /// <summary>
        ///     验证单据过账成本价是否符合系统规定
        /// </summary>
        public void ValidateCostPrice(List<CostPriceEntity> costpricedetails, long billnumberid, BillType billtype, int sid, string billdate)
        {
            // With an empty list, or a bill type that IfKoutBill rejects, no procedure call is
            // made.
            if (costpricedetails != null && costpricedetails.Count > 0 && BillTypesHelper.IfKoutBill(billtype))
            {
                SqlDbParameters cmdParams = new SqlDbParameters();
                cmdParams.Add("@BillNumberID", billnumberid);
                cmdParams.Add("@BillType", (int) billtype);
                cmdParams.Add("@datBillDate", billdate);
                cmdParams.Add("@SID", sid);
                // The whole detail list goes to the procedure as a single table parameter.
                cmdParams.Add("@costpriceDT", costpricedetails.ToDataTable());
                var tables = DbContext.ExecuteProcedureEx("GP_ValidateCostPrice", cmdParams, DbContext.Transaction, null, CommandType.StoredProcedure);
                if (tables != null && tables.Count() > 0)
                {
                    // Without the cost-price input right, any row in the first result set stops
                    // posting before either confirmation path is reached.
                    if (!LimitSetting.LIMIT_INPUT_COSTPRICE && tables[0].Rows.Count > 0)
                    {
                        BillHandleResultException.ThrowError("单据中商品没有成本单价，或成本单价小于0，且您没有录入成本价的权限，不能过账！");
                        return;
                    }
                    switch (billtype)
                    {
                        // For these four bill types, rows in either of the first two result sets
                        // raise a confirmation that carries all the tables, so the procedure must
                        // return at least two sets.
                        case BillType.盘盈单:
                        case BillType.盘亏单:
                        case BillType.拆分单:
                        case BillType.PACKET_VCHTYPE:
                            if (tables[0].Rows.Count > 0 || tables[1].Rows.Count > 0)
                            {
                                BillHandleResultException.ThrowConfirmWithDt(true, string.Empty, MsgType.确认, tables);
                            }
                            break;
                        // For every other type, only the first result set is checked and only that
                        // table is passed on.
                        default:
                            if (tables[0].Rows.Count > 0)
                            {
                                BillHandleResultException.ThrowConfirmWithDt(true, string.Empty, MsgType.确认, tables[0]);
                            }
                            break;
                    }
                }
            }
        }
    }
}
