/*
 * Validates a sale expense distribution bill against user configuration settings, using a
 * CommonDomainValidator that shares the bill's DbContext. ProcessValidation runs four steps in a
 * fixed order. It first checks the account and the bill code, then compares fee totals with share
 * totals, and then runs the bill-level and pre-save steps. PassProcessValidation is a separate
 * entry point for a final bill code check when codes are assigned with create-time setting "2".
 */
using System;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Validation
{
    /// <summary>
    /// SaleExpenseDistributionBillDomainValidator
    /// </summary>
    public class SaleExpenseDistributionBillDomainValidator : ISaleExpenseDistributionBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 数据源
        /// </summary>
        protected DbContext DbContext
        {
            set;
            get;
        }

        /// <summary>
        /// 单据数据
        /// </summary>
        protected SaleExpenseDistributionBillEntity SaleExpenseDistributionBillEntity
        {
            set;
            get;
        }

        /// <summary>
        /// 服务验证基类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil
        {
            set;
            get;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="saleExpenseDistributionBillEntity"></param>
        public SaleExpenseDistributionBillDomainValidator(DbContext dbContext, SaleExpenseDistributionBillEntity saleExpenseDistributionBillEntity)
        {
            DbContext = dbContext;
            SaleExpenseDistributionBillEntity = saleExpenseDistributionBillEntity;
            // The helper is built on the same DbContext, so its account and bill code lookups read
            // the same data source as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 执行验证
        /// </summary>
        public void ProcessValidation()
        {
            // Steps run in sequence; an exception raised by an earlier step stops the later ones.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 执行验证
        /// </summary>
        public void CheckBillIndex()
        {
            // 账户机构验证
            ValidatorUtil.CheckValidateAccount();

            // When duplicate bill codes are allowed, no bill code check runs at all.
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft saved while BillCodeCreateTime is "2" skips these checks here;
                // PassProcessValidation covers that setting later with a confirm check.
                if (!(SaleExpenseDistributionBillEntity.Draft && (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")))
                {
                    // A non-draft is always checked at this point; a draft is checked here only
                    // when AlertBillCodeRepeat is on.
                    if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && SaleExpenseDistributionBillEntity.Draft) || !(SaleExpenseDistributionBillEntity.Draft))
                    {
                        // IfBillCode chooses the confirm variant over the plain duplicate check.
                        if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                        }
                    }
                    else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && SaleExpenseDistributionBillEntity.Draft)
                    {
                        // Drafts with AlertBillCodeRepeat off take the auto variant instead.
                        ValidatorUtil.CheckBillCodeWithAuto(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                    }
                }
            }
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        public void CheckBillDetails()
        {
           // Sum of Total over the fee details in detailsin.
           decimal dtototal= CalculateTotal(SaleExpenseDistributionBillEntity);
           decimal dtotal;
            // 单据明细数据校验
          dtotal=0;
            // Sum of ShareFee over the sale details in detailsout; an empty list leaves 0.
            foreach(SaleExpenseDistributionBillSaleDetailEntity dt in SaleExpenseDistributionBillEntity.detailsout)
            {
                dtotal = dtotal + dt.ShareFee;
            }
           // The two sums may differ by at most 0.0011. For example, 100.00 against 99.999 differs
           // by 0.001 and passes, while 100.00 against 99.998 differs by 0.002 and raises the
           // mismatch error.
           BillHandleResultException.ThrowError(Math.Abs(dtototal - dtotal) > 0.0011M, "费用总金额和费用摊销总金额不相同！");
            CheckOrder(); 
        }

        /// <summary>
        /// 单据级校验
        /// </summary>
        public void CheckBillEnd()
        {
            #region 订单信控
            CheckArLimit();
            #endregion
        }

        /// <summary>
        /// 单据保存前校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// 单据编号最后验证
        /// </summary>
        public void PassProcessValidation()
        {
            // 单据编号最后自动验证
            if ((TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2") && (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat))
            {
                // Runs only when codes are created at setting "2" and repeats are disallowed,
                // which is the case CheckBillIndex skips for drafts.
                ValidatorUtil.CheckBillCodeWithConfirm(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 订单检查
        /// </summary>
        private void CheckOrder()
        {
        }

        private void CheckArLimit()
        {
        }

        /// <summary>
        /// Works on the entity passed in; CheckBillDetails passes the bill held by this validator.
        /// </summary>
        private decimal CalculateTotal(SaleExpenseDistributionBillEntity data)
        {
            decimal total;
            total = 0;
            foreach (SaleExpenseDistributionBillFeeDetailEntity dt in data.detailsin)
            {
                // Total is nullable and read with .Value, so a fee detail with no Total throws
                // InvalidOperationException instead of counting as zero.
                total = total +dt.Total.Value;
            }
            return total;
        }
    }
}
