/*
 * Checks a batch member top-up bill before it is saved and throws BillHandleResultException at the
 * first rule that fails. ProcessValidation runs four stages in a fixed order: header, detail rows,
 * footer and pre-save checks. Most lookups go to a CommonDomainValidator that is built on the same
 * database context. Every check reads the entity passed to the constructor, and the shown code
 * never writes to it. PassProcessValidation is a separate entry point that runs only the
 * confirming bill-code check.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.VipModules.Core.Common.Validation;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Validation
{
    public class VipAddMoneyBatchBillDomainValidator : IVipAddMoneyBatchBillDomainValidator, IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected VipAddMoneyBatchBillEntity VipAddMoneyBatchBillEntity { get; set; }

        /// <summary>
        /// 工具类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #region Constructors

        public VipAddMoneyBatchBillDomainValidator(IDbContext dbContext, VipAddMoneyBatchBillEntity vipAddMoneyBatchBillEntity)
        {
            IDbContext = dbContext;
            VipAddMoneyBatchBillEntity = vipAddMoneyBatchBillEntity;

            // The helper gets the same context, so its database lookups work against the same
            // connection as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #endregion

        #region 流程处理

        public void ProcessValidation()
        {
            //检查单据抬头
            CheckBillIndex(true);

            //检查单据主体
            CheckBillDetails(true, false);

            //检查单据尾部
            CheckBillEnd(true, true);

            //单据保存前检查
            BeforeSaveIndexValidate();
        }

        #endregion

        #region 各部分检查Validate

        /// <summary>
        /// 检查单据抬头
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs first, before any bill-code or member check.
            ValidatorUtil.CheckValidateAccount();

            //检查单据编号是否允许重复
            if (UserConfigSetting.AlertBillCodeRepeat
                && !UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!UserConfigSetting.IfBillCode)
                {
                    // 普通检查
                    ValidatorUtil.CheckBillCode(VipAddMoneyBatchBillEntity.BillType, VipAddMoneyBatchBillEntity.BillCode, VipAddMoneyBatchBillEntity.BillNumberId);
                }
                else
                {
                    // Returning here ends the whole method, so the account, member and period
                    // checks below are also skipped for such drafts.
                    if (VipAddMoneyBatchBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                    {
                        //保存时生成的情况
                        return;
                    }

                    // The other branch of the bill-code setting calls the confirming variant of
                    // the duplicate-code check instead of the plain CheckBillCode.
                    ValidatorUtil.CheckBillCodeWithConfirm(VipAddMoneyBatchBillEntity.BillType, VipAddMoneyBatchBillEntity.BillCode, VipAddMoneyBatchBillEntity.BillNumberId);
                }
            }

            //判断客户是否已经被删除、人员部门是否被删除、是否已经停用
            ValidatorUtil.CheckAcItems(VipAddMoneyBatchBillEntity.ARAPACID, VipAddMoneyBatchBillEntity.SID);

            //crm判断会员是否是会员本人，经管会员是否属于经管员工
            ValidatorUtil.CheckCid(VipAddMoneyBatchBillEntity.ARAPACID, VipAddMoneyBatchBillEntity.SID, VipAddMoneyBatchBillEntity.CID);

            //1.当店铺使用独立帐期的情况下
            // 检查是否已经开帐，启用时间是否为空
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(VipAddMoneyBatchBillEntity.SID, false, VipAddMoneyBatchBillEntity.BillDate);

        }

        /// <summary>
        /// 检查单据主体
        /// </summary>
        /// <param name="IsCruxDataModify">是否为核心数据：核心数据指的对商品的增加、删除、数量修改），这类修改需要做额外的分摊处理</param>
        /// <param name="IsPreSaveCheck">是否为保存前检查（是否为保存前检查，保存前检查会确定某些是否需要执行）</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Rows are checked in list order, and the first failing row stops the loop. An empty
            // Details list passes this stage.
            for (int i = 0; i < VipAddMoneyBatchBillEntity.Details.Count; i++)
            {
                var detail = VipAddMoneyBatchBillEntity.Details[i];
                // ThrowError throws only when its condition is true. The message adds 1 to
                // __RowIndex, so index 0 shows as row 1.
                BillHandleResultException.ThrowError(detail.AfterChargeMoney < 0, string.Format("单据第{0}行，充值后金额将为负数不能充值！", detail.__RowIndex + 1));
                // A negative charge amount is rejected unless LIMIT_VIP_CARD_MONEY_DEACTIVE is
                // set.
                BillHandleResultException.ThrowError(!LimitSetting.LIMIT_VIP_CARD_MONEY_DEACTIVE && detail.ChargeMoney < 0, string.Format("单据第{0}行，充值金额不允许为负数！", detail.__RowIndex + 1));
                VipValidation(detail.VipId);
                if (!VipAddMoneyBatchBillEntity.Draft)
                {
                    // Expiry is enforced only on non-draft bills. A card whose expiry equals today
                    // passes, because only dates strictly before today fail.
                    BillHandleResultException.ThrowError(detail.ExpiryDate < System.DateTime.Today, "该会员卡已过期！");
                }
            }
        }

        /// <summary>
        /// 会员相关
        /// </summary>
        /// <param name="vipid"></param>
        public void VipValidation(int vipid)
        {
            //会员店铺申请
            ValidatorUtil.CheckVipApplyStype(vipid, VipAddMoneyBatchBillEntity.SID);

            //会员卡有效性
            ValidatorUtil.CheckVipCardNo(vipid, VipAddMoneyBatchBillEntity.BillDate);
        }

        /// <summary>
        /// 检查单据尾部
        /// </summary>
        /// <param name="IsCruxDataModify">是否为核心数据：核心数据指的对商品的增加、删除、数量修改），这类修改需要做额外的分摊处理</param>
        /// <param name="IsPreSaveCheck">是否为保存前检查（是否为保存前检查，保存前检查会确定某些是否需要执行）</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //检查多种帐户
            if (VipAddMoneyBatchBillEntity.BID == 0)
            {
                // The multi-account check runs only when BID is 0.
                ValidatorUtil.CheckAtype(VipAddMoneyBatchBillEntity.TotalInMoney, VipAddMoneyBatchBillEntity.MultAType);
            }

            // With BID 0, TotalMoney 100 and PreferenceMoney 10, TotalInMoney must be exactly 90.
            // Both 80 and 95 throw.
            BillHandleResultException.ThrowError(VipAddMoneyBatchBillEntity.BID == 0 && VipAddMoneyBatchBillEntity.TotalInMoney != VipAddMoneyBatchBillEntity.TotalMoney - VipAddMoneyBatchBillEntity.PreferenceMoney, "没有结算单位，只能收取等额全款！");

            ValidatorUtil.CheckRate(VipAddMoneyBatchBillEntity.Rate, VipAddMoneyBatchBillEntity.TotalMoney, VipAddMoneyBatchBillEntity.NTotalMoney,
                VipAddMoneyBatchBillEntity.TotalInMoney, VipAddMoneyBatchBillEntity.NTotalInMoney);

            // This runs last in the footer stage, after the rate check.
            this.CheckOutOfPayMoney();
        }

        /// <summary>
        /// 保存前检查（包含锁表检查、账期检查、停用检查等）
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The pre-save lock, period and stop checks are left to the helper. The false and -999
            // arguments are passed through unchanged.
            ValidatorUtil.BeforeSaveIndexValidate(VipAddMoneyBatchBillEntity.BillDate, VipAddMoneyBatchBillEntity.BillType, VipAddMoneyBatchBillEntity.SID, false, -999);
        }

        #endregion

        /// <summary>
        /// This is not called from ProcessValidation. It repeats the confirming code check only
        /// when BillCodeCreateTime is "2" and repeated codes are not allowed.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(VipAddMoneyBatchBillEntity.BillType, VipAddMoneyBatchBillEntity.BillCode, VipAddMoneyBatchBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 检查单据上的收付款是否正确
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // A PaymentSreceived value of 1 turns off every payment-amount check below.
            if (UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }

            // An NTotalMoney of 0 takes this positive branch.
            if (VipAddMoneyBatchBillEntity.NTotalMoney >= 0)
            {
                // 蓝单据
                BillHandleResultException.ThrowError(VipAddMoneyBatchBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                // For example, NTotalMoney 100, NTotalInMoney 80 and NPreferenceMoney 30 give 100
                // - 80 - 30 = -10, which throws.
                if (VipAddMoneyBatchBillEntity.NTotalMoney - VipAddMoneyBatchBillEntity.NTotalInMoney - VipAddMoneyBatchBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                BillHandleResultException.ThrowError(VipAddMoneyBatchBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // For example, NTotalMoney -100, NTotalInMoney -80 and NPreferenceMoney -30 give
                // -100 + 80 + 30 = 10, which throws.
                if (VipAddMoneyBatchBillEntity.NTotalMoney - VipAddMoneyBatchBillEntity.NTotalInMoney - VipAddMoneyBatchBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");

                }
            }
        }


    }
}
