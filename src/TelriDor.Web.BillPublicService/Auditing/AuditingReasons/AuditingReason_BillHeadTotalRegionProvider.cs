/*
 * Decides whether one header amount of a bill falls inside a configured numeric region and, if so,
 * produces the audit record for this step. HandleExecute takes the amount that GetBillTotalValue
 * picks by reason key and reads the bounds from ReasonValue1 and ReasonValue2. It sorts the region
 * into lower bound only, upper bound only or both, then tests the amount inclusively. On a match
 * it builds the reason text from the bounds and the remark from StrResult, which may mask the
 * amount as **** by bill type and price permission. A missing amount, two missing bounds or a miss
 * all return false with dto left null.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using TelriDor.Web.Languages;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据总金额区间校验 
    /// </summary>
    public class AuditingReason_BillHeadTotalRegionProvider : AuditingReasonBase
    {
        /// <summary>
        /// Only hands the factory to the base; Data, ReasonEntity and Config are read when
        /// HandleExecute runs.
        /// </summary>
        public AuditingReason_BillHeadTotalRegionProvider(IDbContextFactory factory) : base(factory)
        {

        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            // dto stays null on every false path and is filled only when true is returned.
            dto = null;
            decimal? totalValue = GetBillTotalValue();
            // A key with no mapped field, or a null field, leaves nothing to test, so the check
            // does not fire.
            if (!totalValue.HasValue)
            {
                return false;
            }
            // Bounds are free text; any text decimal.TryParse rejects, including empty, counts as
            // no bound.
            decimal? begin = GetRegionBeginValue();
            decimal? end = GetRegionEndValue();
            // With neither bound set, the region is treated as not configured and the check does
            // not fire, rather than matching every amount.
            if(!begin.HasValue && !end.HasValue)
            {
                return false;
            }
            string reason = "";
            int regioType = 0;
            // regioType 1 is lower bound only, 2 upper bound only, 3 both; the both-missing case
            // returned above, so exactly one branch runs.
            if (begin.HasValue && !end.HasValue)
            {
                regioType = 1;
                // Example: title T with ReasonValue1 "100" and no end gives "T大于等于100审核"; the
                // bound uses decimal's default text, not the digit settings.
                reason = "" + ReasonEntity.ReasonTitle + "大于等于" + begin + "审核";
            }
            else if(!begin.HasValue && end.HasValue)
            {
                regioType = 2;
                reason = "" + ReasonEntity.ReasonTitle + "小于等于" + end + "审核";
            }
            else if(begin.HasValue && end.HasValue)
            {
                regioType = 3;
                // Bounds are not reordered, so a begin above end gives a region no amount can
                // satisfy.
                reason = "" + ReasonEntity.ReasonTitle + "从" + begin + "至" + end + "审核";
            }

            //判断是否满足条件
            bool isok = false;
            // Bounds are inclusive: with begin 100 and end 500, amounts 100, 250 and 500 match,
            // while 99.99 and 500.01 do not.
            if(regioType==1)
            {
                if(totalValue >= begin)
                    isok = true;
            }
            else if(regioType==2)
            {
                if (totalValue <= end)
                    isok = true;
            }
            else if(regioType==3)
            {
                if(totalValue >= begin && totalValue <= end )
                    isok = true;
            }
            if (isok)
            {
                // Copies the step's AuditingID, level and step id from the reason entity into the
                // result.
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                dto.Reason = reason;
                // The remark may mask the amount as ****, but the reason text above always shows
                // the bounds.
                dto.Remarks = StrResult(ReasonEntity.ReasonTitle, totalValue);
            }
            return isok;
        }

        /// <summary>
        /// 成本价是否需要校验权限
        /// </summary>
        /// <returns></returns>
        private bool LIMIT_CHECKCOSTPRICE()
        {
            //启用成本单价权限校验
            if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                return true;

            // Reached only with cost-price permission off: any bill type outside this purchase
            // group returns true, so false comes only for purchase bills without that permission.
            if (Data.BillType != BillType.BUY_VCHTYPE
                    && Data.BillType != BillType.BUYBACK_VCHTYPE
                    && Data.BillType != BillType.BUYORDER_VCHTYPE
                    && Data.BillType != BillType.BUY_VCHTYPE
                    && Data.BillType != BillType.BUYGOODS_EXCHANGE_VCHTYPE
                    )
                return true;

            return false;
        }

        /// <summary>
        /// 校验原聊返回报文
        /// </summary>
        /// <returns></returns>
        private string StrResult(string key, decimal? billValue)
        {
            // A null amount is shown as 0, and the shown value is rounded by the Total digit
            // setting, not the raw amount compared in HandleExecute.
            string strBillValue = Config.DigitConfigSetting.FormaDigit(billValue ?? 0, DigitType.Total).ToString();
            bool isLimite = false;
            // The value is hidden when the bill type belongs to the cost-price group and
            // cost-price permission is off, or to the sale-price group and sale-price permission
            // is off, or is the self-made ticket bill without procedure salary permission. The && binds tighter
            // than ||, so each group pairs only with its own permission.
            if ((Data.BillType == BillType.BUY_VCHTYPE
                || Data.BillType == BillType.BUYBACK_VCHTYPE
                || Data.BillType == BillType.BUYORDER_VCHTYPE
                || Data.BillType == BillType.BUY_VCHTYPE
                || Data.BillType == BillType.BUYGOODS_EXCHANGE_VCHTYPE
                || Data.BillType == BillType.BUYREQUESTBILL_VCHTYPE
                || Data.BillType == BillType.PRICEQUERY_VCHTYPE
                || Data.BillType == BillType.SELFMADE_SHAREFEEBILL_VCHTYPE
                || Data.BillType == BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE
                ) && !Config.LimitSetting.LIMIT_CHECKCOSTPRICE
                || 
                ((Data.BillType == BillType.SALE_VCHTYPE
                || Data.BillType == BillType.SALEBACK_VCHTYPE
                || Data.BillType == BillType.SALEORDER_VCHTYPE
                || Data.BillType == BillType.SALE_VCHTYPE
                || Data.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE
                || Data.BillType == BillType.RETAILSALE_VCHTYPE
                || Data.BillType == BillType.RetailBackBill
                || Data.BillType == BillType.PRICERESPONSE_VCHTYPE
                ) && !Config.LimitSetting.LIMIT_CHECKSALEPRICE)
                || (Data.BillType == BillType.SELFMADE_TICKET_VCHTYPE && !Config.LimitSetting.LIMIT_CHECKPROCEDURESALARY)
                )
            {
                isLimite = true;
            }
          
            // Masking needs both the key to be one of these amount keys and isLimite to be set;
            // keys outside the list, such as BillReceiptTotalInMoney or BillPreferencemoney,
            // always show the amount.
            string strKey = ReasonEntity.ReasonKey;
            //使用XXMoney
            if ( strKey == AuditingReasonSet.BillPayTotalInMoney.ToString()
                 || strKey == AuditingReasonSet.BillSaleTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillBuyTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillDisCountTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillMinDisCountTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillMaxDisCountTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillMinTaxTotalCount.ToString()
                 || strKey == AuditingReasonSet.BillMaxTaxTotalCount.ToString()
                 || strKey == AuditingReasonSet.DirectLaborTotalMoney.ToString()
                 || strKey == AuditingReasonSet.AssistProductionTotalMoney.ToString()
                 || strKey == AuditingReasonSet.ManufacturingCostsTotalMoney.ToString()
                 || strKey == AuditingReasonSet.OtherFeesTotalMoney.ToString()
                 || strKey == AuditingReasonSet.ProcessingFeeTotalMoney.ToString()
                 || strKey == AuditingReasonSet.OtherProcessingFeeTotalMoney.ToString()
                 || strKey == AuditingReasonSet.SalarySum.ToString())
            {
                if (isLimite)
                {
                    strBillValue = "****";
                }
            } 
            // Example: title T, sale bill, key BillSaleTotalCount and sale-price permission off
            // gives "T:****"; with the permission on, the formatted amount follows the colon.
            return string.Format("{0}:{1}", ReasonEntity.ReasonTitle, strBillValue);

        }

        /// <summary>
        /// 获取区间始值
        /// </summary>
        /// <returns></returns>
        private decimal? GetRegionBeginValue()
        {
            decimal beginValue;
            // A null ReasonValue1 becomes empty text, which fails the parse and yields null,
            // meaning no lower bound.
            string beginString = (ReasonEntity.ReasonValue1 ?? "").ToString();
            var canBeggin = decimal.TryParse(beginString, out beginValue);
            if(canBeggin)
            {
                return beginValue;
            }
            return null;
        } 

        /// <summary>
        /// 获取区间末值(包含区间值)
        /// </summary>
        /// <returns></returns>
        private decimal? GetRegionEndValue()
        {
            decimal endValue;
            // Same rule for the end bound, which HandleExecute treats as inclusive.
            string endString = (ReasonEntity.ReasonValue2 ?? "").ToString();
            var canEnd = decimal.TryParse(endString, out endValue);
            if(canEnd)
            {
                return endValue;
            }
            return null;
        }

        /// <summary>
        /// 获取校验依据Key
        /// </summary>
        /// <returns></returns>
        public override string[] ReasonKey()
        {
            // Reason keys as enum-name strings; GetBillTotalValue and StrResult compare
            // ReasonEntity.ReasonKey against these names, so renaming an enum member changes the
            // text matched.
            return new string[]
            {
                AuditingReasonSet.BillReceiptTotalInMoney.ToString(),//其它入明细是否校验票折单价
                AuditingReasonSet.BillPayTotalInMoney.ToString(),//表头单据是否存在其它费用
                AuditingReasonSet.BillPreferencemoney.ToString(),//表头单据是否存在正优惠
                AuditingReasonSet.BillSaleTotalCount.ToString(),//有票折账合计允许为负
                AuditingReasonSet.BillBuyTotalCount.ToString(),//拆扣账合计允许为负
                AuditingReasonSet.BillDisCountTotalCount.ToString(),//有票折扣额允许为负
                AuditingReasonSet.BillTaxTotalCount.ToString(),
                AuditingReasonSet.SharedFeeTotalMoney.ToString(),
                AuditingReasonSet.BillTotalCount.ToString(), // 无票、折扣额允许为负
                AuditingReasonSet.BillMinDisCountTotalCount.ToString(),
                AuditingReasonSet.BillMaxDisCountTotalCount.ToString(),
                AuditingReasonSet.BillMinTaxTotalCount.ToString(),
                AuditingReasonSet.BillMaxTaxTotalCount.ToString(),
                AuditingReasonSet.DirectLaborTotalMoney.ToString(),
                AuditingReasonSet.AssistProductionTotalMoney.ToString(),
                AuditingReasonSet.ManufacturingCostsTotalMoney.ToString(),
                AuditingReasonSet.OtherFeesTotalMoney.ToString(),
                AuditingReasonSet.ProcessingTotalMoney.ToString(),
                AuditingReasonSet.ProcessingFeeTotalMoney.ToString(),
                AuditingReasonSet.OtherProcessingFeeTotalMoney.ToString(),
                AuditingReasonSet.SalarySum.ToString(),//员工薪资
                AuditingReasonSet.NtotalMoney.ToString(),//其他导入单据是否校验折后总金额
                AuditingReasonSet.NtotalInMoney.ToString(),//其他导入单据是否校验票折单价
                AuditingReasonSet.NTotalFee.ToString(),//下单中心是否校验费用金额
            };
        }

        /// <summary>
        /// 依据Key获取值
        /// </summary>
        /// <returns></returns>
        private decimal? GetBillTotalValue()
        {
            // Branches are tested in order and the first match wins. Some keys share a field: both
            // TotalInMoney keys read TotalInMoney, and the sale, buy and plain total keys all read
            // TotalMoney. A key with no branch returns null.
            string strKey = ReasonEntity.ReasonKey;
            if (strKey == AuditingReasonSet.BillReceiptTotalInMoney.ToString())
            {
                return this.Data.TotalInMoney;
            }
            else if(strKey == AuditingReasonSet.BillPayTotalInMoney.ToString())
            {
                return this.Data.TotalInMoney;
            }
            else if(strKey == AuditingReasonSet.BillPreferencemoney.ToString())
            {
                return this.Data.PreferenceMoney;
            }
            else if(strKey == AuditingReasonSet.BillSaleTotalCount.ToString())
            {
                return this.Data.TotalMoney;
            }
            else if(strKey == AuditingReasonSet.BillBuyTotalCount.ToString())
            {
                return this.Data.TotalMoney;
            }
            else if (strKey == AuditingReasonSet.BillDisCountTotalCount.ToString())
            {
                // The two discount fields are summed with null as 0, so this key never yields
                // null; 30 and null give 30.
                return (this.Data.DiscountMoney ?? 0) + (this.Data.ServiceDiscountMoney ?? 0);
            }
            else if (strKey == AuditingReasonSet.BillTotalCount.ToString())
            {
                return this.Data.TotalMoney;
            }
            else if (strKey == AuditingReasonSet.BillMinDisCountTotalCount.ToString())
            {
                return this.Data.MinDiscountMoney;
            }
            else if (strKey == AuditingReasonSet.BillMaxDisCountTotalCount.ToString())
            {
                return this.Data.MaxDiscountMoney;
            }
            else if (strKey == AuditingReasonSet.BillMinTaxTotalCount.ToString())
            {
                return this.Data.MinTotalMoney;
            }
            else if (strKey == AuditingReasonSet.BillMaxTaxTotalCount.ToString())
            {
                return this.Data.MaxTotalMoney;
            }
            //工序金额
            else if (strKey == AuditingReasonSet.DirectLaborTotalMoney.ToString())
            {
                // From here the process-cost, salary and N-prefixed keys each read the bill field
                // of the same name.
                return this.Data.DirectLaborTotalMoney;
            }
            else if (strKey == AuditingReasonSet.AssistProductionTotalMoney.ToString())
            {
                return this.Data.AssistProductionTotalMoney;
            }
            else if (strKey == AuditingReasonSet.ManufacturingCostsTotalMoney.ToString())
            {
                return this.Data.ManufacturingCostsTotalMoney;
            }
            else if (strKey == AuditingReasonSet.OtherFeesTotalMoney.ToString())
            {
                return this.Data.OtherFeesTotalMoney;
            }
            else if (strKey == AuditingReasonSet.ProcessingTotalMoney.ToString())
            {
                return this.Data.ProcessingTotalMoney;
            }
            else if (strKey == AuditingReasonSet.ProcessingFeeTotalMoney.ToString())
            {
                return this.Data.ProcessingFeeTotalMoney;
            }
            else if (strKey == AuditingReasonSet.OtherProcessingFeeTotalMoney.ToString())
            {
                return this.Data.OtherProcessingFeeTotalMoney;
            }
            else if (strKey == AuditingReasonSet.SalarySum.ToString())
            {
                return this.Data.SalarySum;
            }
            else if (strKey == AuditingReasonSet.NtotalInMoney.ToString())
            {
                return this.Data.NtotalInMoney;
            }else if (strKey == AuditingReasonSet.NtotalMoney.ToString())
            {
                return this.Data.NtotalMoney;
            }
            else if (strKey == AuditingReasonSet.NTotalFee.ToString())
            {
                return this.Data.NTotalFee;
            }
            return null;
        }
    }
}
