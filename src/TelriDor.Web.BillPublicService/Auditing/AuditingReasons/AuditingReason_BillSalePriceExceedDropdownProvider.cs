/*
 * Flags sale bills in which some line's unit price is above the product's reference price in a
 * configured price column. HandleExecute runs a query from getPtypeSql that joins an inline VALUES
 * table of the bill lines to Bas_PType_Price on product and unit. Every row that comes back is a
 * line above its reference price. The reason key chooses which bill price is compared: plain,
 * discounted or tax-inclusive. ReasonValue1 names the reference column. Each returned row becomes
 * one remark line through StrResult, with prices masked when the matching limit setting is off.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Languages;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    class AuditingReason_BillSalePriceExceedDropdownProvider : AuditingReasonBase
    {
        public AuditingReason_BillSalePriceExceedDropdownProvider(TelriDor.DbConnection.IDbContextFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// The bill price is shown only when LIMIT_CHECKSALEPRICE is set, and the reference price
        /// only when GetPricetypeLimit allows that column; otherwise each shows as ****.
        /// </summary>
        string StrResult(MatchPtypeItem item)
        {
            string strTopBillSalePrice = LimitSetting.LIMIT_CHECKSALEPRICE ? DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString() : "****";
            string strPriceText = GetPricetypeLimit(GetPtypeColumnName()) ? DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString() : "****";
            return string.Format("商品：{0},{1}：{2},{3}：{4}", item.PFullname, item.BillPriceName, strTopBillSalePrice, item.PtypePriceName, strPriceText);
        }

        /// <summary>
        /// Returns false with dto null when no line is usable (the SQL is null) or the query finds
        /// nothing; otherwise returns true.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            var lst = new List<MatchPtypeItem>();
            dto = null;
            // The context is closed right after the query, since the formatting below needs only
            // the in-memory list.
            using (var db = DBFactory.Create())
            {
                string sql = getPtypeSql();
                if (sql == null)
                    return false;
                lst = db.Query<MatchPtypeItem>(sql).ToList();
            }
            if (lst.Count() <= 0)
                return false;
            bool result = false;
            string strText = "";
            //总行记录详细内容
            List<string> itemList = new List<string>();
            // Every returned row is an exceeded price, so result becomes true on the first row;
            // strText ends as the reference price name, which is the same literal on every row.
            foreach (var item in lst)
            {
                strText = item.PtypePriceName;
                // 判断商品销售单价规则：商品信息中的(批发价格、大包装价格、零售价、零售和批发的折扣率、上次销售价、上次采购价、最低进价、最低售价)
                itemList.Add(StrResult(item));
                result = true;
            }
            if (result)//需要审核  
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                // ReasonText is used as a format string whose {0} receives the reference price
                // name.
                dto.Reason = string.Format(ReasonEntity.ReasonText, strText);
                dto.Remarks = this.ResultListToString(itemList);
            }
            return result;

        }
        public override string[] ReasonKey()
        {

            return new string[]{
                AuditingReasonSet.BillPtypeSalePriceExceed.ToString(),
                AuditingReasonSet.BillPtypeSaleDiscountPriceExceed.ToString(),
                AuditingReasonSet.BillPtypeSaleTaxPriceExceed.ToString(),};
        }

        /// <summary>
        /// 获取单据的销售价格的SQL
        /// </summary>
        /// <returns></returns>
        string getPtypeSql()
        {
            // The column name from ReasonValue1 is bracket-quoted with ] doubled, and text values
            // get doubled quotes through SqlText, because all of them are written directly into
            // the SQL text.
            string ptypecolumnname = GetPtypeColumnName();
            string ptypepricename = PriceName_Lang.GetPriceSourceName(ptypecolumnname);
            string buypricename = GetBuyPriceName();
            string ptypecolumn = "[" + ptypecolumnname.Replace("]", "]]") + "]";
            // The five inline columns appear in the same order as each row tuple below: product
            // id, unit id, line name, bill price, bill price label.
            string allColplus = "pid,[uid],pfullname,billprice,billpricename";
            var details = Data.Details ?? new List<AuditingReasonDetailsParams>();
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine(string.Format(" SELECT  bp.pid,bp.uid, bp.{0} as ptypeprice,'{1}' as ptypepricename", ptypecolumn, SqlText(ptypepricename)));
            strSQL.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
            strSQL.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
            strSQL.AppendLine(string.Format("       SELECT {0}", allColplus));
            strSQL.AppendLine("       FROM ( values ");
            int j = 0;
            // Lines whose product id or unit id is null or not positive are left out; j counts
            // written rows and decides whether a comma goes before the next tuple.
            foreach (var it in details)
            {
                if (it == null)//防止数据为空的情况
                {
                    continue;
                }
                if (it.PID.GetValueOrDefault() <= 0)//防止数据为空的情况
                {
                    continue;
                }
                if (it.MUID.GetValueOrDefault() <= 0)//防止数据为空的情况
                {
                    continue;
                }
                var s = j != 0 ? "," : "";
                var priceSourceValue = getPriceSourceValue(it);
                // A null price is written as NULL, so the row never exceeds the reference price.
                strSQL.AppendLine(string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )", s, it.PID, it.MUID, SqlText(it.Fullname), (object)priceSourceValue ?? "NULL", SqlText(buypricename)));
                j++;
            }
            // With no usable lines the VALUES list would be empty, so null is returned and
            // HandleExecute stops without querying.
            if (j == 0)
                return null;
            strSQL.AppendLine(string.Format("         )tbData({0}) ", allColplus));
            strSQL.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");
            // Only positive reference prices are compared; e.g. bill price 12 against reference 10
            // returns the row, while a reference of 0 never does.
            strSQL.AppendLine(string.Format(" WHERE bp.{0}>0 AND suc.billprice >  bp.{1} ", ptypecolumn, ptypecolumn));
            return strSQL.ToString();
        }

        /// <summary>
        /// SQL文本常量转义
        /// </summary>
        string SqlText(string value)
        {
            // A null value stays null; each single quote is doubled, e.g. a'b becomes a''b.
            return value == null ? null : value.Replace("'", "''");
        }

        string GetPtypeColumnName()
        {
            // ReasonValue1 holds the reference price column in Bas_PType_Price.
            return ReasonEntity.ReasonValue1.ToString();
        }
        public bool GetPricetypeLimit(string ptypecolumnname)
        {
            // Maps a reference price column to the limit setting that allows showing it; any
            // column not listed is shown.
            switch (ptypecolumnname)
            {
                case "PreSalePrice1":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
                case "PreSalePrice2":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
                case "PreSalePrice3":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
                case "PreSalePrice4":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
                case "PreSalePrice5":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
                case "PreSalePrice6":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
                case "PreSalePrice7":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
                case "PreSalePrice8":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
                case "PreSalePrice9":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
                case "PreSalePrice10":
                    return LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
                case "RetailPrice":
                    return LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
                case "TopSalePrice":
                    return LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
                case "LowSalePrice":
                    return LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
                case "RecAmgSTypeSalePrice":
                    return LimitSetting.LIMIT_CHECKREC_SALE_PRICE;
                case "RecAmgSTypeBuyPrice":
                    return LimitSetting.LIMIT_CHECKRECPRICE;
                case "ReferCostPrice":
                    return LimitSetting.LIMIT_REFERENCE_COSTPRICE;
                default:
                    return true;
            }
        }
        string GetBuyPriceName()
        {
            // Gives the bill price label for the reason key: sale unit price, discounted sale
            // price or tax-inclusive sale price; any other key gives an empty label.
            if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSalePriceExceed.ToString())
            {
                return "销售单价";
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleDiscountPriceExceed.ToString())
            {
                return "销售折后单价";
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleTaxPriceExceed.ToString())
            {
                return "销售含税单价";
            }
            else
                return string.Empty;
        }
        decimal? getPriceSourceValue(AuditingReasonDetailsParams details)
        {
            // Chooses the line price matching the reason key: MPrice, MDiscountPrice or MTaxPrice;
            // any other key gives null.
            if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSalePriceExceed.ToString())
            {
                return details.MPrice;
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleDiscountPriceExceed.ToString())
            {
                return details.MDiscountPrice;
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleTaxPriceExceed.ToString())
            {
                return details.MTaxPrice;
            }
            else
                return default(decimal?);
        }
    }
}
