/*
 * Validates a payment bill entity by passing its fields to a CommonDomainValidator that shares the
 * same database context. ProcessValidation runs header, detail and footer checks in that order,
 * then a pre-save date and period check unless the entity is flagged IsAllModify.
 * PassProcessValidation is a separate entry point for posting or approval that repeats only the
 * bill-code duplicate check. Because failures surface as exceptions, the first failing check stops
 * every check after it.
 */
using System;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation
{
    public partial class PaymentBillDomainValidator : IPaymentBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Stored from the constructor. The helper below is built on this same context, so its
        /// lookups use the connection the caller supplied.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        protected PaymentBillEntity PaymentBillEntity { get; set; }

        /// <summary>
        /// Created in the constructor. Every Check method depends on it.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public PaymentBillDomainValidator(IDbContext dbContext,PaymentBillEntity paymentBillEntity )
        {
            this.IDbContext = dbContext;
            this.PaymentBillEntity = paymentBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 进行domain业务规则检查，抛出异常
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否被修改</param>
        public void ProcessValidation(Boolean IsCruxDataModify, Boolean IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            // The detail check always gets false for the pre-save flag, and the footer check
            // always gets true for both flags, whatever the caller passed in.
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            // When IsAllModify is true, the pre-save date and period check is skipped.
            if (!PaymentBillEntity.IsAllModify)
            {
                this.BeforeSaveIndexValidate();
            }
        }
        public  void CheckBillIndex(Boolean IsCruxDataModify)
        {
            //检查账套
            ValidatorUtil.CheckValidateAccount();

            if (PaymentBillEntity.IsCheckBillCode)
            {
                // The code check runs only when repeats are disallowed. A draft whose
                // BillCodeCreateTime is "2" skips it. A non-draft, or a draft under any other
                // creation setting, continues.
                if (!UserConfigSetting.BillCodeAllowRepeat && (!PaymentBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2")))
                {
                    // Because && binds tighter than ||, this reads (Alert && Draft) || !Draft.
                    // Every non-draft enters here, but a draft enters only when
                    // AlertBillCodeRepeat is on.
                    if (UserConfigSetting.AlertBillCodeRepeat && PaymentBillEntity.Draft || !PaymentBillEntity.Draft)
                    {
                        // IfBillCode selects the confirm variant. Otherwise the plain check is
                        // used.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(PaymentBillEntity.BillType, PaymentBillEntity.BillCode, PaymentBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(PaymentBillEntity.BillType, PaymentBillEntity.BillCode, PaymentBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && PaymentBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(PaymentBillEntity.BillType, PaymentBillEntity.BillCode, PaymentBillEntity.BillNumberId);
                    }
                }
            }
            //检查单据核算科目，如果费用单，则检查明细的核算科目
            ValidatorUtil.CheckAcItems(PaymentBillEntity.ARAPACID, PaymentBillEntity.SID);

            //检查往来单位
            ValidatorUtil.CheckCid(PaymentBillEntity.ARAPACID, PaymentBillEntity.SID, PaymentBillEntity.CID);

            //检查单据日期，独立用友，期初单据=期初长度   启用期-2且启用日期不等于月初的情况下检查单据日期，不符合要求的单据提示：{0} G412
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PaymentBillEntity.SID, PaymentBillEntity.IsIni, PaymentBillEntity.BillDate, PaymentBillEntity.Draft, PaymentBillEntity.BillType, 0);

            //检查期初单据是否需要检查，单据是否重复
            ValidatorUtil.CheckIsiniBill(PaymentBillEntity.IsIni, PaymentBillEntity.SID, PaymentBillEntity.BillNumberId, PaymentBillEntity.BillType);

            // The bill's BID and DealBID are checked together in one call.
            ValidatorUtil.CheckBID(this.PaymentBillEntity.BID,this.PaymentBillEntity.DealBID);
        }
 
        /// <summary>
        /// 表体信息验证
        /// </summary>
        public  void CheckBillDetails(Boolean IsCruxDataModify, Boolean IsPreSaveCheck)
        {
            //检查核销
            CheckGatheringBillBalance();

            //表体关联方式为账龄的，判断表体发票号,表体物料是否存在
            CheckRelevanceBill();

            //检查明细引用的单据是否存在
            CheckDetailBillsIsExists();
           
        }
 
        /// <summary>
        /// 表尾信息验证
        /// </summary>
        public  void CheckBillEnd(Boolean IsCruxDataModify,Boolean IsPreSaveCheck)
        {
            //检查优惠金额
            ValidatorUtil.CheckPreferenceMoney(PaymentBillEntity.PreferenceMoney, PaymentBillEntity.NPreferenceMoney,this.PaymentBillEntity.Maker);

            //检查折扣
            ValidatorUtil.CheckRate(PaymentBillEntity.Rate, PaymentBillEntity.TotalMoney, PaymentBillEntity.NTotalMoney, PaymentBillEntity.TotalMoney , PaymentBillEntity.NTotalMoney);
        }

        /// <summary>
        /// [过账时/审核时]处理判断相应检查
        /// </summary>
        public void PassProcessValidation()
        {
            // 当自动生成单据编码并且不允许编码重复时才检查编码重复问题
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // Always uses the confirm variant, regardless of IfBillCode, unlike the header
                // check.
                ValidatorUtil.CheckBillCodeWithConfirm(this.PaymentBillEntity.BillType, PaymentBillEntity.BillCode, PaymentBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// ProcessValidation calls this only when IsAllModify is false. Being public, it can also
        /// be run on its own before a save.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //保存前单据与区间检查
            ValidatorUtil.BeforeSaveIndexValidate(PaymentBillEntity.BillDate, PaymentBillEntity.BillType, PaymentBillEntity.SID, PaymentBillEntity.IsIni,-999);
        }
    }
}
