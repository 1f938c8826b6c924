/*
 * Checks a payment bill before it is saved by passing its fields to a CommonDomainValidator that
 * is built on the same DbContext. ProcessValidation runs the checks in a fixed order: header,
 * details, end-of-bill amounts and then the pre-save date check. PassProcessValidation is a
 * separate entry point that re-runs only the confirming bill-code check under one configuration.
 * Both take the bill and the context from the constructor and share them across every check.
 */
using TelriDor.Web.CommonModules.ConfigurableModule;

using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;

using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.FrameWork.ConfigService;


using TelriDor.Web.CoreModules.Core.Common.Validation.Enum;


using TelriDor.Web.Models;


using TelriDor.Web.Config;


using TelriDor.Web.CoreModules.Core.Common.PublicQueryEntries;
using TelriDor.Web.CoreModules.Core.Common.PublicQueryEntries.Entity;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Common;
using TelriDor.Web.CoreModules.Core.Common.Business.Factory;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected PaymentBillEntity PaymentBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public PaymentBillDomainValidator(DbContext dbContext, PaymentBillEntity paymentBillEntity)
        {
            DbContext = dbContext;
            PaymentBillEntity = paymentBillEntity;

            // The helper gets the same context that was passed in, so its lookups run against the
            // same database as this bill.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }


        /// <summary>
        /// Each step delegates to the helper in turn, and the pre-save check runs last.
        /// </summary>
        public void ProcessValidation()
        {

            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();

        }

        #region  内部验证
        /// <summary>
        /// 检查表头信息各项内容
        /// </summary>
        public void CheckBillIndex()
        {
            //检查是否使用了现金银行对账功能
            ValidatorUtil.CheckValidateAccount();

            #region 检查单据编码
            // No code check runs here when codes may repeat, or when the bill is a draft and
            // BillCodeCreateTime is "2". For example, with Draft true and setting "2" the code is
            // skipped here, and PassProcessValidation covers that setting.
            if (!UserConfigSetting.BillCodeAllowRepeat &&
                !((PaymentBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                ))
            {
                // A non-draft bill is always checked. A draft is checked here only when
                // AlertBillCodeRepeat is on, and IfBillCode then chooses between the plain check
                // and the confirming check.
                if ((UserConfigSetting.AlertBillCodeRepeat && PaymentBillEntity.Draft) || !PaymentBillEntity.Draft)
                {

                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(
                            PaymentBillEntity.BillType,
                            PaymentBillEntity.BillCode,
                            PaymentBillEntity.BillNumberId
                            );
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(
                            PaymentBillEntity.BillType,
                            PaymentBillEntity.BillCode,
                            PaymentBillEntity.BillNumberId
                            );
                    }

                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && PaymentBillEntity.Draft)
                {

                    // A draft whose repeat alert is off goes to the auto variant instead of the
                    // plain or confirming check.
                    ValidatorUtil.CheckBillCodeWithAuto(
                            PaymentBillEntity.BillType,
                            PaymentBillEntity.BillCode,
                            PaymentBillEntity.BillNumberId
                            );

                }
            }


            #endregion

            // Account items are checked against SID first, then CID is checked against the same
            // ARAPACID and SID.
            ValidatorUtil.CheckAcItems(
                 PaymentBillEntity.ARAPACID,
                PaymentBillEntity.SID
            );

            ValidatorUtil.CheckCid(
                 PaymentBillEntity.ARAPACID,
                 PaymentBillEntity.SID,
                PaymentBillEntity.CID
            );


            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(
                            PaymentBillEntity.SID,
                            PaymentBillEntity.IsIni,
                            PaymentBillEntity.BillDate,
                            PaymentBillEntity.Draft,
                            PaymentBillEntity.BillType,
                            0
                           );


            // Initial-balance bills are checked by type and number id within the SID.
            ValidatorUtil.CheckIsiniBill(PaymentBillEntity.IsIni, PaymentBillEntity.SID, PaymentBillEntity.BillNumberId,PaymentBillEntity.BillType);




        }

        /// <summary>
        /// 校验例如明细金额超标、保存不完整等存在必然错误的项目  需要前端JS
        /// </summary>
        public void CheckBillDetails()
        {
            //检查付款单余额
            CheckGatheringBillBalance();

            CheckRelevanceBill();

        }

        /// <summary>
        /// 检查单据
        /// </summary>
        public void CheckBillEnd()
        {
            ///检查优惠字段控制开关
            ValidatorUtil.CheckPreferenceMoney(PaymentBillEntity.PreferenceMoney, PaymentBillEntity.NPreferenceMoney, PaymentBillEntity.Maker);
            // TotalMoney and NTotalMoney are each passed twice and fill both pairs of amount
            // parameters of CheckRate.
            ValidatorUtil.CheckRate(PaymentBillEntity.Rate, PaymentBillEntity.TotalMoney, PaymentBillEntity.NTotalMoney, PaymentBillEntity.TotalMoney, PaymentBillEntity.NTotalMoney);
        }

        /// <summary>
        /// 保存前意识验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(PaymentBillEntity.BillDate, PaymentBillEntity.BillType, PaymentBillEntity.SID, PaymentBillEntity.IsIni, -999);
        }

       

        #endregion


        /// <summary>
        /// 检查是否有需要确认的内容。
        /// </summary>
        public void PassProcessValidation()
        {
            // The condition here does not look at Draft, so under setting "2" with no repeats
            // allowed, any bill, draft or not, gets the confirming code check at this step.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {

                ValidatorUtil.CheckBillCodeWithConfirm(
                    PaymentBillEntity.BillType,
                    PaymentBillEntity.BillCode,
                    PaymentBillEntity.BillNumberId
                    );
            }

        }
    }
}
