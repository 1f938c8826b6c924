/*
 * Validates a gathering bill's detail rows before saving. Each row linked to an order is checked
 * against that order's index row, which is read on the current transaction. Non-draft rows with a
 * member must be covered by their recharge balance. Each failed check raises
 * BillHandleResultException with its message.
 */
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator
    {
        #region PROTECTED METHODS
        /// <summary>
        /// 关联订单及会员余额验证
        /// </summary>
        private void CheckRelevanceBill()
        {
            foreach (var entity in GatheringBillEntity.Details)
            {
                if (entity.OrderBillNumberID > 0)
                {
                    string sql = "SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";

                    // Runs on the open DbContext.Transaction used by the save.
                    var model = DbContext.QueryFirstOrDefault(sql, new { BillID = entity.OrderBillNumberID }, DbContext.Transaction);
                    // The null check comes first, because the casts below read members of model.
                    BillHandleResultException.ThrowError(model == null, "收款单与关联订单不存在或者已被删除，不能保存");
                    BillHandleResultException.ThrowError((bool)model.IsStop, "收款单关联的订单已被中止，不能保存");
                    BillHandleResultException.ThrowError((int)model.CID != GatheringBillEntity.CID, "收款单与关联订单的币种不一致，不能保存");
                    BillHandleResultException.ThrowError((int)model.SID != GatheringBillEntity.SID, "收款单与关联订单的分支机构不一致，不能保存");
                    BillHandleResultException.ThrowError((int)model.BID != GatheringBillEntity.BID, "收款单与关联订单的结算单位不一致，不能保存");
                }

                //单据为草稿状态时，不需要检测会员余额
                if (!GatheringBillEntity.Draft && entity.VipID > 0)
                {
                    // A null BalanceChargeMoney counts as zero. For example, NTotal 100 with
                    // balance 80 leaves 20, which is above zero and fails, while a balance of 100
                    // passes.
                    if ((entity.NTotal - ((entity.BalanceChargeMoney == null) ? 0 : entity.BalanceChargeMoney)) > 0)
                    {
                        BillHandleResultException.ThrowError("您输入的会员卡会员充值余额不够支付，请调整支付方式");
                    }
                }
            }
        }
        #endregion
    }
}
