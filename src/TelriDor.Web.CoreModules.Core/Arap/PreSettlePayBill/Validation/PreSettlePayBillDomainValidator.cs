/*
 * Validates a pre-settlement payment bill before it is saved, with most checks handed to a
 * CommonDomainValidator built on the same DbContext. The constructor fixes the entity and the
 * DbContext, and every check reads them. ProcessValidation runs the header checks, then the
 * per-detail order checks, then the money and rate checks, then the pre-save index check, in that
 * order. PassProcessValidation is called on its own and covers the one bill-code case that
 * CheckBillIndex leaves out.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Validation
{
    public class PreSettlePayBillDomainValidator : IPreSettlePayBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected PreSettlePayBillEntity PreSettlePayBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// ValidatorUtil gets the same DbContext, so its queries share the connection and
        /// transaction used by CheckOrder.
        /// </summary>
        public PreSettlePayBillDomainValidator(DbContext dbContext, PreSettlePayBillEntity preSettlePayBillEntity)
        {
            DbContext = dbContext;
            PreSettlePayBillEntity = preSettlePayBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// A check fails by throwing, so a failure in any step stops the ones after it.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // When repeated bill codes are allowed, the whole bill-code block is skipped and only
            // the account and date checks below run.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft with BillCodeCreateTime "2" skips the code check here.
                // PassProcessValidation covers that setting later.
                if (!PreSettlePayBillEntity.Draft || (UserConfigSetting.BillCodeCreateTime != "2"))
                {
                    // A non-draft always enters this branch. A draft enters only when
                    // AlertBillCodeRepeat is on, and otherwise falls to the auto variant below.
                    if ((UserConfigSetting.AlertBillCodeRepeat && PreSettlePayBillEntity.Draft) || (!PreSettlePayBillEntity.Draft))
                    {
                        // IfBillCode picks between the plain check and the confirm variant of the
                        // same code check.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                        }
                    }
                    else if ((!UserConfigSetting.AlertBillCodeRepeat) && PreSettlePayBillEntity.Draft)
                    {
                        // Reached only for a draft with AlertBillCodeRepeat off and
                        // BillCodeCreateTime not "2".
                        ValidatorUtil.CheckBillCodeWithAuto(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
                    }
                }
            }
            // These checks run whatever the bill-code settings are.
            ValidatorUtil.CheckAcItems(PreSettlePayBillEntity.ARAPACID, PreSettlePayBillEntity.SID);
            ValidatorUtil.CheckCid(PreSettlePayBillEntity.ARAPACID, PreSettlePayBillEntity.SID, PreSettlePayBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PreSettlePayBillEntity.SID, PreSettlePayBillEntity.IsIni, PreSettlePayBillEntity.BillDate, PreSettlePayBillEntity.Draft, PreSettlePayBillEntity.BillType, 0);
            ValidatorUtil.CheckIsiniBill(PreSettlePayBillEntity.IsIni, PreSettlePayBillEntity.SID, PreSettlePayBillEntity.BillNumberId, PreSettlePayBillEntity.BillType);
        }

        public void CheckBillDetails()
        {
            CheckOrder();
        }

        public void CheckBillEnd()
        {
            ValidatorUtil.CheckPreferenceMoney(PreSettlePayBillEntity.PreferenceMoney, PreSettlePayBillEntity.NPreferenceMoney, PreSettlePayBillEntity.Maker);
            ValidatorUtil.CheckRate(PreSettlePayBillEntity.Rate, PreSettlePayBillEntity.TotalMoney, PreSettlePayBillEntity.NTotalMoney, PreSettlePayBillEntity.TotalMoney, PreSettlePayBillEntity.NTotalMoney);
        }
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(PreSettlePayBillEntity.BillDate, PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.SID, PreSettlePayBillEntity.IsIni, -999);
        }
        /// <summary>
        /// For example, with BillCodeCreateTime "2" and repeats not allowed, this runs the confirm
        /// variant whatever the Draft and IfBillCode values are. With any other combination it does
        /// nothing.
        /// </summary>
        public void PassProcessValidation()
        {
            if ((UserConfigSetting.BillCodeCreateTime == "2") && (!UserConfigSetting.BillCodeAllowRepeat))
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PreSettlePayBillEntity.BillType, PreSettlePayBillEntity.BillCode, PreSettlePayBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Details must be a non-null list. An empty list passes without any query.
        /// </summary>
        private void CheckOrder()
        {
            List<PreSettlePayBillDetailEntity> details = this.PreSettlePayBillEntity.Details;
            foreach (PreSettlePayBillDetailEntity detail in details)
            {
                // Rows whose OrderBillNumberID is 0 or less have no linked order and are not
                // checked.
                if (detail.OrderBillNumberID > 0)
                {
                    string str1 = "SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";
                    // The query runs inside the context's current transaction, so it also sees
                    // rows written earlier in that transaction. It yields null when no order row
                    // matches.
                    dynamic obj1 = this.DbContext.QueryFirstOrDefault(str1, new { BillID = detail.OrderBillNumberID }, this.DbContext.Transaction, default(int?), default(System.Data.CommandType?));
                    // This null test must come first, because the lines after it read members of
                    // obj1.
                    BillHandleResultException.ThrowError(obj1 == null, "预付款单与关联订单不存在或者已被删除，不能保存");
                    BillHandleResultException.ThrowError((bool)obj1.IsStop, "预付款单关联的订单已被中止，不能保存");
                    // Currency, branch and settlement unit of the linked order are each compared
                    // with the bill header, and any mismatch raises its own error.
                    BillHandleResultException.ThrowError(!((int)obj1.CID == this.PreSettlePayBillEntity.CID), "预付款单与关联订单的币种不一致，不能保存");
                    BillHandleResultException.ThrowError(!((int)obj1.SID == this.PreSettlePayBillEntity.SID), "预付款单与关联订单的分支机构不一致，不能保存");
                    BillHandleResultException.ThrowError(!((int)obj1.BID == this.PreSettlePayBillEntity.BID), "预付款单与关联订单的结算单位不一致，不能保存");
                }
            }
        }
    }
}
