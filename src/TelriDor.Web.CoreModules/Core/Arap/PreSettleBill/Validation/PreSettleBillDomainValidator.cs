/*
 * Validates a pre-settle bill entity before it is saved, handing most checks to a
 * CommonDomainValidator that shares the same database context. ProcessValidation runs the steps in
 * a fixed order: header checks (bill code, account item, currency, date, opening-bill status),
 * then detail checks against linked orders, then preference-money and exchange-rate checks, then
 * the shared pre-save header validation. Linked-order mismatches are raised through
 * BillHandleResultException.ThrowError with a message naming the field. PassProcessValidation is a
 * separate, shorter path for direct posting that only re-checks the bill code.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Validation
{
    public class PreSettleBillDomainValidator : IPreSettleBillDomainValidator, IDomainValidator
    {
        protected CommonDomainValidator ValidatorUtil { get; set; }

        protected PreSettleBillEntity PreSettleBillEntity { get; set; }

        protected IDbContext IDbContext { get; set; }

        public PreSettleBillDomainValidator(IDbContext dbContext, PreSettleBillEntity preSettleBillEntity)
        {
            IDbContext = dbContext;
            PreSettleBillEntity = preSettleBillEntity;
            // The shared validator is built over the same context, so its queries see the same
            // connection and transaction state as this class.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);

            CheckBillEnd(true, true);

            //调用保存前的表头验证
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();

            
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // The block is skipped only for a draft when BillCodeCreateTime is "2". For
                // example, with Draft=true and BillCodeCreateTime="2", no code check runs here;
                // PassProcessValidation checks the code at posting instead.
                if (!PreSettleBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Non-draft bills always reach this branch. Drafts reach it only when
                    // AlertBillCodeRepeat is on.
                    if (UserConfigSetting.AlertBillCodeRepeat && PreSettleBillEntity.Draft || !PreSettleBillEntity.Draft)
                    {
                        // IfBillCode picks the confirm-style duplicate check instead of the plain
                        // one.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                        }
                    }
                    else
                    {
                        // Reached by drafts with AlertBillCodeRepeat off. For example, Draft=true,
                        // BillCodeCreateTime="1" and alert off lead to CheckBillCodeWithAuto.
                        if (!UserConfigSetting.AlertBillCodeRepeat && PreSettleBillEntity.Draft)
                        {
                            ValidatorUtil.CheckBillCodeWithAuto(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
                        }
                    }
                }
            }

            //检查科目
            ValidatorUtil.CheckAcItems(PreSettleBillEntity.ARAPACID, PreSettleBillEntity.SID);

            //科目有效性检查
            ValidatorUtil.CheckCid(PreSettleBillEntity.ARAPACID, PreSettleBillEntity.SID, PreSettleBillEntity.CID);


            //单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PreSettleBillEntity.SID, PreSettleBillEntity.IsIni, PreSettleBillEntity.BillDate, PreSettleBillEntity.Draft, PreSettleBillEntity.BillType, 0);

            //不是期初单据检查
            ValidatorUtil.CheckIsiniBill(PreSettleBillEntity.IsIni, PreSettleBillEntity.SID, PreSettleBillEntity.BillNumberId, PreSettleBillEntity.BillType);
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckOrder();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //优惠金额分录检查
            ValidatorUtil.CheckPreferenceMoney(PreSettleBillEntity.PreferenceMoney, PreSettleBillEntity.NPreferenceMoney, PreSettleBillEntity.Maker);

            //汇率检查
            ValidatorUtil.CheckRate(PreSettleBillEntity.Rate, PreSettleBillEntity.TotalMoney, PreSettleBillEntity.NTotalMoney, PreSettleBillEntity.TotalMoney, PreSettleBillEntity.NTotalMoney);
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(
              PreSettleBillEntity.BillDate,
              PreSettleBillEntity.BillType,
              PreSettleBillEntity.SID,
              PreSettleBillEntity.IsIni,
              -999);
        }


        /// <summary>
        /// 直接提交过账时调用，专门处理过账的验证
        /// </summary>
        public void PassProcessValidation()
        {
            // Covers the case CheckBillIndex skips: when codes are created at time "2", a draft's
            // code is not checked on save, so it is confirmed here when repeats are not allowed.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PreSettleBillEntity.BillType, PreSettleBillEntity.BillCode, PreSettleBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 验证订单
        /// </summary>
        private void CheckOrder()
        {
            foreach (PreSettleBillDetailEntity detail in PreSettleBillEntity.Details)
            {
                // Rows whose OrderBillNumberID is zero or negative have no linked order and are
                // not checked.
                if (detail.OrderBillNumberID > 0)
                {
                    string strSql = "SELECT IsStop,Deposit,TotalinMoney,CID,AID,SID,BID,DealBID FROM dbo.Bill_OrderIndex WHERE billNumberId=@BillID";
                    // Passing IDbContext.Transaction makes the lookup read through the transaction
                    // used for the save.
                    dynamic data = IDbContext.QueryFirstOrDefault(strSql, new { BillID = detail.OrderBillNumberID }, IDbContext.Transaction);
                    //如果关联的订单不存在，则抛出异常
                    BillHandleResultException.ThrowError(data == null, "预收款单与关联订单不存在或者已被删除，不能保存");

                    //如果关联的订单被停用，则抛出异常
                    BillHandleResultException.ThrowError((bool)data.IsStop, "预收款单关联的订单已被中止，不能保存");

                    //预收款单与关联订单的币种、分支机构、结算单位必须一致
                    //币种
                    BillHandleResultException.ThrowError((int)data.CID != PreSettleBillEntity.CID, "预收款单与关联订单的币种不一致，不能保存");

                    //分支机构
                    BillHandleResultException.ThrowError((int)data.SID != PreSettleBillEntity.SID, "预收款单与关联订单的分支机构不一致，不能保存");

                    //单位
                    BillHandleResultException.ThrowError((int)data.BID != PreSettleBillEntity.BID, "预收款单与关联订单的结算单位不一致，不能保存");
                }
            }
        }
    }
}
