/*
 * Flags bill lines whose discount rate falls in a range taken from ReasonValue1 (lower bound) and
 * ReasonValue2 (upper bound). Either bound may be absent, which gives three modes: at least, at
 * most, or between, with all comparisons inclusive. With neither bound, no line is checked and the
 * result is false. Each matching line adds one remark, and the reason text is built from
 * ReasonTitle and the bounds.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    public class AuditingReasons_BillDetailsDiscountProvider : AuditingReasonBase
    {

        public AuditingReasons_BillDetailsDiscountProvider(IDbContextFactory factory) : base(factory)
        {
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto  dto)
        {
            dto = null;
            var regionBegin = GetRegionBeginValue();
            var regionEnd = GetRegionEndValue();
            if(!regionBegin.HasValue && !regionEnd.HasValue) return false;

            string reasonTitle = "";
            // 1 means only a lower bound, 2 only an upper bound, 3 both. For example, begin 0.8
            // with no end gives mode 1, so a discount of 0.85 is flagged and 0.75 is not.
            int regionModel = 0;
            if (regionBegin.HasValue && (!regionEnd.HasValue))
            {
                regionModel = 1;
                reasonTitle = $"{this.ReasonEntity.ReasonTitle}大于等于{regionBegin}审核";
            }
            else if ((!regionBegin.HasValue) && regionEnd.HasValue)
            {
                regionModel = 2;
                reasonTitle = $"{this.ReasonEntity.ReasonTitle}小于等于{regionEnd}审核";
            }
            else if (regionBegin.HasValue && regionEnd.HasValue)
            {
                regionModel = 3;
                reasonTitle = $"{this.ReasonEntity.ReasonTitle}从{regionBegin}至{regionEnd}审核";
            }

            IList<AuditingReasonDetailsParams> details = Data.Details ?? new List<AuditingReasonDetailsParams>();
            List<string> listResult = new List<string>();
            bool bHas = false;
            foreach(var param in details)
            {
                if (param == null) continue;
                // Lines without a discount are never flagged, whatever the range.
                if (!param.Discount.HasValue) continue;
                var discount = param.Discount;
                bool check = false;
                if (regionModel == 1)
                {
                    check = (discount >= regionBegin );
                }
                else if (regionModel == 2)
                {
                    check = (discount <= regionEnd);
                }
                else if (regionModel == 3)
                {
                    // Both ends are inclusive, so with 0.5 to 0.9 a discount of 0.9 is flagged. If
                    // begin is greater than end, no discount can match.
                    check = (((discount >= regionBegin)) && (discount <= regionEnd));
                }
                if (check)
                {
                    listResult.Add($"商品：{param.Fullname},扣率{param.Discount}");
                    bHas = true;
                }
            }

            if (bHas)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                dto.Reason = reasonTitle;
                dto.Remarks = ResultListToString(listResult);
            }
            return bHas;
        }

        /// <summary>
        /// An empty or unparsable value gives null, which counts as no lower bound. Parsing follows
        /// the current culture's number format.
        /// </summary>
        private decimal? GetRegionBeginValue()
        {
            decimal decValue;
            string regionBegin = (this.ReasonEntity.ReasonValue1 ?? "").ToString();
            if (decimal.TryParse(regionBegin, out decValue))
            {
                return decValue;
            }
            else return null;
        }
        /// <summary>
        /// Same parsing rule as the lower bound, applied to ReasonValue2.
        /// </summary>
        private decimal? GetRegionEndValue()
        {
            decimal decValue;
            string regionEnd = (this.ReasonEntity.ReasonValue2 ?? "").ToString();
            if (decimal.TryParse(regionEnd, out decValue))
            {
                return decValue;
            }
            else return null;
        }

        /// <summary>
        /// Only the bill discount key routes to this provider.
        /// </summary>
        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.BillDiscount.ToString() };
        }


    }
}
