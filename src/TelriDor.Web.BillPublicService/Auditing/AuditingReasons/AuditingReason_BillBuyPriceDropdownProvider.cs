/*
 * Flags purchase bill lines whose unit price is above a stored reference price for the same
 * product and unit. getPtypeSql turns each usable detail line into a row of an inline VALUES table
 * and joins it to Bas_PType_Price on pid and uid. The reason key picks which bill price is
 * compared (plain, discounted or tax-inclusive), and ReasonValue1 names the stored price column.
 * HandleExecute runs that query and turns each returned row into one remark line through
 * StrResult. StrResult hides either price as "****" when the limit settings deny viewing it.
 */
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Languages;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    internal class AuditingReason_BillBuyPriceDropdownProvider : AuditingReasonBase
    {
        public AuditingReason_BillBuyPriceDropdownProvider(IDbContextFactory factory) : base(factory) { }
        /// <summary>
        /// The bill price is shown only when LIMIT_CHECKCOSTPRICE is set. The stored price is shown
        /// when GetPtypeLimit allows its column, which includes every column name that method does
        /// not list.
        /// </summary>
        private string StrResult(MatchPtypeItem item)
        {
            string billPrice = LimitSetting.LIMIT_CHECKCOSTPRICE ? DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString() : "****";
            var limitPtypePrice = GetPtypeLimit(GetPtypeColumnName());
            string ptypePrice = limitPtypePrice ? DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString() : "****";
            return $"商品：{item.PFullname},{item.BillPriceName}：{billPrice},{item.PtypePriceName}：{ptypePrice}";
        }

        /// <summary>
        /// Returns false with a null dto when no SQL is built or the query returns no rows;
        /// otherwise it fills dto and returns true.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto  dto)
        {
            List<MatchPtypeItem> listMatchPtypePrice = new List<MatchPtypeItem>();
            dto = null;
            using (var db = DBFactory.Create())
            {
                string sql = getPtypeSql();
                if (!string.IsNullOrEmpty(sql))
                    listMatchPtypePrice= db.Query<MatchPtypeItem>(sql, null, null, true, null, null).ToList();
            }


            if (listMatchPtypePrice.Count() <= 0){ return false; }
            bool bHas = false;
            string reasonTitle = "";
            var listResult = new List<string>();
            foreach (var item in listMatchPtypePrice)
            {
                // Every row carries the same ptypepricename literal from the query, so overwriting
                // this on each pass leaves that one name.
                reasonTitle = item.PtypePriceName;
                listResult.Add(StrResult(item));
                bHas = true;
            }

            if (bHas)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                // ReasonText is used as a format string whose {0} placeholder receives the stored
                // price name.
                dto.Reason = string.Format(this.ReasonEntity.ReasonText, reasonTitle);
                dto.Remarks = ResultListToString(listResult);
            }
            return bHas;
        }

        /// <summary>
        /// All three buy-price keys map to this provider, and GetBuyPriceName and
        /// getPriceSourceValue branch on whichever one is active.
        /// </summary>
        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.BillPtypeBuyPrice.ToString(), AuditingReasonSet.BillPtypeBuyDiscountPrice.ToString(), AuditingReasonSet.BillPtypeBuyTaxPrice.ToString() };
        }


        /// <summary>
        /// Example: a line with PID 7, MUID 2 and price 12.5 becomes the row (7,2,'name',CAST(12.5
        /// as numeric(28,8)),'label'). If the stored column holds 10 for pid 7 and uid 2, the row
        /// is returned. A stored value of 0 or a bill price of 10 drops it.
        /// </summary>
        private string getPtypeSql()
        {
            string ptypePriceColumnName = GetPtypeColumnName();
            string ptypePriceColumn = QuoteIdentifier(ptypePriceColumnName);
            // Single quotes are doubled so the name stays inside its SQL string literal, and a
            // null name becomes an empty literal.
            string ptypepricename = (PriceName_Lang.GetPriceSourceName(ptypePriceColumnName) ?? "").Replace("'", "''");
            string buyPriceName = GetBuyPriceName();
            string select = "pid,[uid],pfullname,billprice,billpricename";
            var details = this.Data.Details ?? new List<AuditingReasonDetailsParams>();
            StringBuilder sbSelect = new StringBuilder();
            sbSelect.AppendLine($@" SELECT  bp.pid,bp.uid, bp.{ptypePriceColumn} as ptypeprice,'{ptypepricename}' as ptypepricename");
            sbSelect.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
            sbSelect.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
            sbSelect.AppendLine($@"       SELECT {select}");
            sbSelect.AppendLine("       FROM ( values ");
            int j = 0;
            foreach (var item in details)
            {
                if (item == null) continue;
                // Lines with a missing or non-positive PID or MUID cannot match a price row, so
                // they are left out and do not advance j.
                if ((item.PID ?? 0) <= 0 || (item.MUID ?? 0) <= 0) continue;
                // j counts emitted rows, so only rows after the first get a leading comma.
                string hd = j == 0 ? "" : ",";
                // A missing price becomes 0, and a zero bill price can never pass the strict
                // greater-than filter against a positive stored price.
                decimal buyPrice = getPriceSourceValue(item) ?? (decimal)0;
                string fullname = (item.Fullname ?? "").Replace("'", "''");
                sbSelect.AppendLine($@"{hd}({item.PID},{item.MUID},'{fullname}',CAST({buyPrice} as numeric(28,8)),'{buyPriceName}' )");
                j++;
            }
            // With no usable lines there is nothing to compare, so no query is built.
            if (j == 0) return string.Empty;
            sbSelect.AppendLine($"         )tbData({select}) ");
            sbSelect.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");
            // Stored prices of zero or less count as unset and never flag a line.
            sbSelect.AppendLine($" WHERE bp.{ptypePriceColumn}>0 AND suc.billprice >  bp.{ptypePriceColumn} ");
            return sbSelect.ToString();
        }


        private string GetPtypeColumnName()
        {
            return (this.ReasonEntity.ReasonValue1).ToString();
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any closing bracket, so "A]b" becomes "[A]]b]"
        /// and null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Maps each known stored-price column to its view permission; any other name returns true.
        /// </summary>
        public bool GetPtypeLimit(string ptypecolumn)
        {
            switch (ptypecolumn)
            {
                case "PreBuyPrice1":
                    return LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
                case "PreBuyPrice2":
                    return LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
                case "PreBuyPrice3":
                    return LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
                case "PreBuyPrice4":
                    return LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
                case "PreBuyPrice5":
                    return LimitSetting.LIMIT_DEFAULT_BUYPRICE5;
                case "TopBuyPrice":
                    return LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;
                case "RecAmgSTypeBuyPrice":
                    return LimitSetting.LIMIT_CHECKRECPRICE;
            }
            return true;

        }

        /// <summary>
        /// Returns the label written into each VALUES row; an unmatched reason key yields an empty
        /// label.
        /// </summary>
        private string GetBuyPriceName()
        {
            if (this.ReasonEntity.ReasonKey== AuditingReasonSet.BillPtypeBuyPrice.ToString())
            {
                return "采购单价";
            }
            else if (this.ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeBuyDiscountPrice.ToString())
            {
                return "采购折后单价";
            }
            else if (this.ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeBuyTaxPrice.ToString())
            {
                return "采购含税单价";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null for an unmatched reason key, which getPtypeSql turns into 0.
        /// </summary>
        private decimal? getPriceSourceValue(AuditingReasonDetailsParams details)
        {
            if (this.ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeBuyPrice.ToString())
            {
                return details.MPrice;
            }
            else if (this.ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeBuyDiscountPrice.ToString())
            {
                return details.MDiscountPrice;
            }
            else if (this.ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeBuyTaxPrice.ToString())
            {
                return details.MTaxPrice;
            }
            return null;
        }

     
    }
}
