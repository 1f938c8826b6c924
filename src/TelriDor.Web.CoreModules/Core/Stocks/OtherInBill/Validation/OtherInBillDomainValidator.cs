/*
 * Validates an other-in bill before it is saved, throwing through BillHandleResultException when a
 * rule fails. ProcessValidation runs the header checks first (bill code, accounting items, bill
 * date), then the detail checks, then the end check, and last the common pre-save index check.
 * Every check reads the entity given to the constructor and delegates shared rules to one
 * CommonDomainValidator. PassProcessValidation is a separate entry that only rechecks the bill
 * code.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Validation
{
    public class OtherInBillDomainValidator : IOtherInBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected OtherInBillEntity OtherInBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get;set;}


        public OtherInBillDomainValidator(IDbContext dbContext, OtherInBillEntity otherInBillEntity)
        {
            this.IDbContext = dbContext;
            this.OtherInBillEntity = otherInBillEntity;
            // The helper is built from the same context passed in, so its lookups and this
            // validator share one IDbContext.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }


        /// <summary>
        /// 单据保存前的全部检查
        /// </summary>
        /// <param name="IsPreSaveCheck">true表示是明细表保存的检查入口（在领域服务的SaveOrUpdate里调用），false表示单据保存主入口（在领域服务的Save里调用） </param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            // The details get IsPreSaveCheck false and the end check gets both flags true,
            // whatever the caller passed; neither method reads these flags.
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();                
            // Duplicate-code checking is skipped entirely when repeats are allowed, or when the
            // bill is a draft and BillCodeCreateTime is "2".
            if (!UserConfigSetting.BillCodeAllowRepeat && !(OtherInBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // Non-drafts are always checked here; drafts only when AlertBillCodeRepeat is on.
                if ((UserConfigSetting.AlertBillCodeRepeat && OtherInBillEntity.Draft) || (!OtherInBillEntity.Draft))
                {
                    // IfBillCode selects the confirm variant instead of the plain duplicate check.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                    }
                }
                else if ((!UserConfigSetting.AlertBillCodeRepeat && OtherInBillEntity.Draft))
                {
                    // Drafts with the alert off take the auto variant.
                    ValidatorUtil.CheckBillCodeWithAuto(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
                }
            }
            ValidatorUtil.CheckAcItems(OtherInBillEntity.ARAPACID, OtherInBillEntity.SID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OtherInBillEntity.SID, false, OtherInBillEntity.BillDate, OtherInBillEntity.Draft, OtherInBillEntity.BillType, 0);
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        /// <param name="IsPreSaveCheck">true表示是明细表保存的检查入口（在领域服务的SaveOrUpdate里调用），false表示单据保存主入口（在领域服务的Save里调用） </param>
        public void CheckBillDetails(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            // The costing-method restriction applies only when the bill was fully modified.
            if (OtherInBillEntity.IsAllModify)
            {
                CheckNonWAPType();
            }
            
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }

        /// <summary>
        /// 单据结尾检查
        /// </summary>
        /// <param name="IsPreSaveCheck">true表示是明细表保存的检查入口（在领域服务的SaveOrUpdate里调用），false表示单据保存主入口（在领域服务的Save里调用） </param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckArLimit();
        }

        public void BeforeSaveIndexValidate()
        {
            // The false flag and -999 are fixed arguments, not taken from the entity.
            ValidatorUtil.BeforeSaveIndexValidate(OtherInBillEntity.BillDate, OtherInBillEntity.BillType, OtherInBillEntity.SID, false, -999);
        }


        /// <summary>
        /// 已走过中间应用层，库存不足，需更改单据状态提示
        /// </summary>
        public void PassProcessValidation()
        {
            // This covers exactly the draft case that CheckBillIndex skips: BillCodeCreateTime "2"
            // with repeats not allowed.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(OtherInBillEntity.BillType, OtherInBillEntity.BillCode, OtherInBillEntity.BillNumberId);
            } 
        }




        /// <summary>
        /// 检查往来单位超支金额(红冲不检查)
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }

        /// <summary>
        /// 检查可用余额等
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
 
        }

        private void CheckNonWAPType()
        {
            foreach (var detail in OtherInBillEntity.Details)
            {
                // Only costing methods 0 and 2 pass. The first other row stops the loop, and it is
                // reported 1-based through __RowIndex+1.
                if (detail.CostingMethod != 0 && detail.CostingMethod !=2)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！",detail.__RowIndex+1));
                }
            }
        }

        /// <summary>
        /// 检查普通明细
        /// </summary>
        void  CheckCommonDetails()
        {
            // Each row must pass these checks in order, and the first failure ends validation.
            foreach (OtherInBillDetailEntity detail in OtherInBillEntity.Details)
            {
                //检查商品数量为0
                BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！",detail.__RowIndex+1));

                // When double units are off or the rate is 1, both quantities must match. For
                // example, Qty 5 with MQty 5 passes, but MQty 4 throws.
                if ((!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1) && detail.MQty != detail.Qty)
                {
                    BillHandleResultException.ThrowError(string.Format("表体第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！",
                                     detail.__RowIndex + 1, detail.FullName));
                }

                //比较金额与数量*单价的差别 1.单位金额
                if (((detail.Qty*detail.Price) * UserConfigSetting.BillMoneyBalance)/100 < Math.Abs(detail.Qty * detail.Price - detail.Total))
                {
                    // Reached when |Qty×Price − Total| is strictly greater than BillMoneyBalance
                    // percent of Qty×Price. With Qty 10, Price 2 and BillMoneyBalance 1 the limit
                    // is 0.2, so Total 19.9 passes and 19.7 throws.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！",detail.__RowIndex+1,UserConfigSetting.BillMoneyBalance));
                }

                //比较金额与数量*单价的差别  大单位金额
                if (((detail.MQty*detail.MPrice)* UserConfigSetting.BillMoneyBalance)/100 < Math.Abs(detail.MQty*detail.MPrice - detail.Total))
                {
                    // The same tolerance test uses the large-unit quantity and price, compared
                    // against the same Total.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，大单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
            }
        }

        private void CheckPrice()
        {
        }

        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {
        }

        /// <summary>
        /// 检查序列号明细
        /// </summary>
        void CheckSeriaDetails()
        {
 
            var isUnitBase = false;
            foreach (OtherInBillDetailEntity detail in OtherInBillEntity.Details)
            {
                // isUnitBase is true when the row's large unit is its base unit, and it is
                // recomputed for every row.
                isUnitBase = detail.MUID == detail.UID ? true : false;

                // Every row is checked, with the bill's draft flag and type. The leading false and
                // the four trailing false flags are fixed.
                ValidatorUtil.CheckSeriaDetails(false, OtherInBillEntity.Draft, OtherInBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex,
                    isUnitBase,  detail.Qty, false, false, false, false);

            }
        }

        void CheckArLimit()
        {
        }  
    }
}
