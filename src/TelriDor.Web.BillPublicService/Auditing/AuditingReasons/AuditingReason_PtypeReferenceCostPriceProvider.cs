/*
 * An auditing reason that flags bill lines whose unit price is below the product's reference cost
 * price. HandleExecute first requires at least one usable detail line. getPtypeSql then turns the
 * lines into an inline VALUES table and joins it to Bas_PType_Price on product and unit; only rows
 * where the reference cost is positive and the bill price is lower come back. The reason key
 * decides what goes into each row: BillReferenceCostEquals uses UID and DiscountPrice, and
 * SaleMinCostPrice uses MUID and MDiscountPrice. Each match becomes one remark line through
 * StrResult, which masks prices with "****" when the matching LimitSetting flag is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据的基本单位与商品的参考成本价比较
    /// </summary>
    public class AuditingReason_PtypeReferenceCostPriceProvider : AuditingReasonBase
    {
        public AuditingReason_PtypeReferenceCostPriceProvider(IDbContextFactory factory)
            : base(factory)
        {

        }

        public override string[] ReasonKey()
        {
            // Both keys are served by this one provider; getPtypeSql branches on
            // ReasonEntity.ReasonKey to pick the unit and price.
            return new string[] { AuditingReasonSet.BillReferenceCostEquals.ToString(), AuditingReasonSet.SaleMinCostPrice.ToString() };
        }

        /// <summary>
        /// Builds one remark line. The bill price is masked for purchase-side types when
        /// LIMIT_CHECKCOSTPRICE is false and for sale-side types when LIMIT_CHECKSALEPRICE is
        /// false, and the reference cost is masked when LIMIT_REFERENCE_COSTPRICE is false.
        /// </summary>
        private string StrResult(MatchPtypeItem item)
        {
            string strBillPrice = "";
            if ((Data.BillType == BillType.CompanyPurchase ||
                Data.BillType == BillType.StartBillCompanyFit ||
                Data.BillType == BillType.AccountReceipts ||
                Data.BillType == BillType.CompanyPurchase ||
                Data.BillType == BillType.OtherReceipt
                ) && LimitSetting.LIMIT_CHECKCOSTPRICE == false)
            {
                strBillPrice = "****";
            }
            else if ((Data.BillType == BillType.CompanySale ||
                Data.BillType == BillType.AccountsPayable ||
                Data.BillType == BillType.SaleReturn ||
                Data.BillType == BillType.CompanySale ||
                Data.BillType == BillType.CompanySaleQuotation ||
                Data.BillType == BillType.ReceiptPayBilling ||
                Data.BillType == BillType.AccountingCollection
                ) && LimitSetting.LIMIT_CHECKSALEPRICE == false)
            {
                strBillPrice = "****";
            }
            else
            {
                // Any bill type not listed above always shows the price, rounded by the configured
                // price digits.
                strBillPrice = DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString();
            }
            //参考成本价
            string strGuideCost = LimitSetting.LIMIT_REFERENCE_COSTPRICE ? DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString() : "****";
            return string.Format("商品：{0},{1}：{2},{3}：{4}", item.PFullname, item.BillPriceName, strBillPrice, item.PtypePriceName, strGuideCost);
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            List<MatchPtypeItem> al_resultItems = new List<MatchPtypeItem>();
            dto = null;
            // Returns false with no dto when there are no details, or when every line is null or
            // has zero quantity while NoNeedQtySave is true; if NoNeedQtySave is false, any
            // non-null line passes.
            if (Data.Details == null || !Data.Details.Any(a => a != null && (a.Qty != 0 || !UserConfigSetting.NoNeedQtySave))) return false;
            using (IDbContext context = DBFactory.Create())
            {
                string strPtypeSql = getPtypeSql();
                // An empty string means every line was skipped for lacking a positive PID or MUID,
                // so nothing can match.
                if (string.IsNullOrEmpty(strPtypeSql)) return false;
                al_resultItems = context.Query<MatchPtypeItem>(strPtypeSql).ToList();
            }
            if (!(al_resultItems.Count() > 0)) return false;
            bool isResult = false;
            string containRuleText = "";//包含项1)成本商品参考价
            List<string> containResults = new List<string>();//包含
            foreach (var result in al_resultItems)
            {
                // Every row in one query carries the same literal price name, chosen by the reason
                // key, so keeping the last one equals keeping any of them.
                containRuleText = result.BillPriceName;
                containResults.Add(StrResult(result));
                isResult = true;
            }
            if (isResult)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                //本规则<br>1)基本单位折后价低于参考成本价
                dto.Reason = string.Format(this.ReasonEntity.ReasonText, containRuleText);
                //商品：商品0012,基本单位折后价：0.01,参考成本价：0.02
                dto.Remarks = ResultListToString(containResults);
            }
            return isResult;
        }

        private string getPtypeSql()
        {
            // These column names label the VALUES tuples positionally, so the order of the values
            // in each tuple must match them.
            string col = "pid,[uid],pfullname,billprice,billpricename";
            var details = Data.Details ?? new List<AuditingReasonDetailsParams>();
            StringBuilder whereSql = new StringBuilder();
            whereSql.AppendLine(string.Format(" SELECT  bp.pid,bp.uid, bp.ReferCostPrice as ptypeprice,'{0}' as ptypepricename",
                "参考成本"));
            whereSql.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
            whereSql.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
            whereSql.AppendLine(string.Format("       SELECT {0}", col));
            whereSql.AppendLine("       FROM ( values ");
            int i = 0;
            foreach (var item in details)
            {
                // A line is skipped when it has no positive PID or MUID. If every line is skipped,
                // no query is built and an empty string is returned.
                if (item == null) continue;
                if ((item.PID ?? 0) <= 0) continue;
                if ((item.MUID ?? 0) <= 0) continue;
                // Only the first tuple has no leading comma, so the list stays valid for any
                // number of kept lines.
                string strsiui = i == 0 ? "" : ",";
                // Single quotes are doubled because the name is placed inside a SQL string
                // literal.
                string fullname = (item.Fullname ?? "").Replace("'", "''");
                if (ReasonEntity.ReasonKey == AuditingReasonSet.BillReferenceCostEquals.ToString())
                {
                    // Example: PID 12, UID 3, name "A'B" and DiscountPrice 0.5 give
                    // "(12,3,'A''B',CAST(0.5 as numeric(28,8)),'<price name>' )".
                    whereSql.AppendLine(string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )",
                       strsiui, item.PID, item.UID, fullname, item.DiscountPrice ?? 0, "本币基本单位折后单价"));
                }
                else if (ReasonEntity.ReasonKey == AuditingReasonSet.SaleMinCostPrice.ToString())
                {
                    whereSql.AppendLine(string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )",
                      strsiui, item.PID, item.MUID, fullname, item.MDiscountPrice ?? 0, "销售折后单价"));
                }
                i++;
            }
            // i counts the lines actually appended, so zero means no VALUES rows and no valid
            // query.
            if (i == 0) return "";
            whereSql.AppendLine(string.Format("         )tbData({0}) ", col));
            whereSql.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");

            // Products with no positive reference cost never match, and the comparison is strict,
            // so a price equal to the reference cost is not flagged.
            whereSql.AppendLine(" WHERE bp.ReferCostPrice>0 AND   suc.billprice < bp.ReferCostPrice ");

            return whereSql.ToString();
        }
    }

}
