/*
 * Decides whether a bill needs auditing by checking one of its header quantities against a
 * configured range. The reason configuration comes from ReasonEntity and the bill from Data.
 * HandleExecute first reads the quantity that the configured reason key selects. It then parses
 * the lower and upper bounds from the two reason values and picks a greater-or-equal,
 * less-or-equal or between test, depending on which bounds are present. When the test passes it
 * fills an AuditingReasonVerifyDto with the configured audit ids, a readable reason and the bill's
 * value, and returns true; otherwise the dto stays null.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using System.Dynamic;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 审核原因提供者处器
    /// </summary>
    public class AuditingReason_BillHeadQtyRegionProvider : AuditingReasonBase
    {
        /// <summary>
        /// Passes the context factory to the base class; none of the methods shown here run a query
        /// of their own.
        /// </summary>
        public AuditingReason_BillHeadQtyRegionProvider(IDbContextFactory factory)
            : base(factory)
        {

        }

        /// <summary>
        /// 实现单据表头数量区间审核原因
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            // The out value must be set on every path, so it starts as null and is only replaced
            // when the check fires.
            dto = null;
            var billOutQtyValue = GetBillQtyValue();
            // A reason key outside the three handled keys, or a null quantity on the bill, means
            // the check does not apply.
            if (!billOutQtyValue.HasValue) return false;
            var regionBeginValue = GetRegionBeginValue();
            var regionEndValue = GetRegionEndValue();

            // With neither bound configured there is no range to compare against, so no audit is
            // raised.
            if (!regionBeginValue.HasValue && !regionEndValue.HasValue) return false;

            var strReason = "";

            // 1 means only a lower bound, 2 only an upper bound and 3 both; the reason text is
            // built here so that it names only the bounds that were actually set.
            var compareType = 0;
            if (regionBeginValue.HasValue && !regionEndValue.HasValue)
            {
                //设置大于方式
                compareType = 1;
                strReason = string.Format("{0}大于等于{1}审核",
                    ReasonEntity.ReasonTitle, regionBeginValue);
            }
            else if (!regionBeginValue.HasValue && regionEndValue.HasValue)
            {
                //设置小于方式
                compareType = 2;
                strReason = string.Format("{0}小于等于{1}审核",
                    ReasonEntity.ReasonTitle, regionEndValue);
            }
            else if (regionBeginValue.HasValue && regionEndValue.HasValue)
            {
                //区间方式
                compareType = 3;
                strReason = string.Format("{0}从{1}至{2}审核",
                    ReasonEntity.ReasonTitle, regionBeginValue, regionEndValue);
            }

            var isOperateAuditing = false;

            if (compareType == 1)
            {
                isOperateAuditing = (billOutQtyValue >= regionBeginValue &&
                                    billOutQtyValue.HasValue &&
                                    regionBeginValue.HasValue);
            }
            else if (compareType == 2)
            {
                isOperateAuditing = (billOutQtyValue <= regionEndValue &&
                                    billOutQtyValue.HasValue &&
                                    regionEndValue.HasValue);
            }
            else if (compareType == 3)
            {
                // Both bounds are inclusive: with begin 100 and end 500, quantities 100, 250 and
                // 500 trigger the audit, while 99 and 501 do not.
                isOperateAuditing = (billOutQtyValue >= regionBeginValue &&
                                         billOutQtyValue.HasValue &&
                                         regionBeginValue.HasValue &&
                                    billOutQtyValue <= regionEndValue &&
                                         billOutQtyValue.HasValue &&
                                          regionEndValue.HasValue);
            }

            if (isOperateAuditing)
            {
                // The dto copies the audit, level and step ids from the reason configuration and
                // adds the reason text and the bill's actual value.
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                dto.Reason = strReason;
                dto.Remarks = StrResult(ReasonEntity.ReasonTitle, billOutQtyValue);
            }

            return isOperateAuditing;
        }
        private string StrResult(string key, decimal? billValue)
        {

            // A null quantity is shown as 0; the number is formatted by the configured quantity
            // digits and then labelled with the reason title.
            var val = DigitConfigSetting.FormaDigit(billValue ?? 0, DigitType.Qty).ToString();
            return string.Format("{0}:{1}", ReasonEntity.ReasonTitle, val);
        }

        /// <summary>
        /// 实现单据表区域限额审核数值
        /// </summary>
        /// <returns></returns>
        private decimal? GetRegionBeginValue()
        {
            // ReasonValue1 holds the lower bound; a null, empty or non-numeric value (parsed with
            // the current culture) gives null, which means there is no lower bound.
            decimal regionValue = 0;
            string sRegionValue = (ReasonEntity.ReasonValue1 ?? "").ToString();

            if (decimal.TryParse(sRegionValue, out regionValue)) return regionValue;
            else return null;
        }

        /// <summary>
        /// 实现单据表区域限额审核数值
        /// </summary>
        /// <returns></returns>
        private decimal? GetRegionEndValue()
        {
            // ReasonValue2 holds the upper bound and follows the same parsing rules as the lower
            // bound.
            decimal regionValue = 0;
            string sRegionValue = (ReasonEntity.ReasonValue2 ?? "").ToString();

            if (decimal.TryParse(sRegionValue, out regionValue)) return regionValue;
            else return null;
        }

        /// <summary>
        /// 审核原因key
        /// </summary>
        /// <returns></returns>
        public override string[] ReasonKey()
        {
            // These are the keys this provider answers to; GetBillQtyValue maps each of them to a
            // bill total, so the two lists must stay in step.
            return new string[]{
                AuditingReasonSet.BillQtyCount.ToString(),
                AuditingReasonSet.MaterialTotalQty.ToString(),
                AuditingReasonSet.ProductTotalQty.ToString()
            };
        }

        /// <summary>
        /// 通过审核原因取单据对应的数量属性
        /// </summary>
        /// <returns></returns>
        private decimal? GetBillQtyValue()
        {
            // The bill quantity count reads TotalQty, the material total reads MaterialTotalQty
            // and the product total reads ProductTotalQty.
            var key = ReasonEntity.ReasonKey;
            if (key == AuditingReasonSet.BillQtyCount.ToString()) return Data.TotalQty;
            else if (key == AuditingReasonSet.MaterialTotalQty.ToString()) return Data.MaterialTotalQty;
            else if (key == AuditingReasonSet.ProductTotalQty.ToString()) return Data.ProductTotalQty;
            // Any other key gives null, which makes HandleExecute return false.
            return null;
        }
    }
}
