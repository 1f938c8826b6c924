/*
 * Finds bill lines whose sale price is below the product's stored price in a price column named by
 * ReasonValue1. The reason key chooses which sale price is used: plain, after discount or with
 * tax. HandleExecute first makes sure some line counts. getPtypeSql then turns the lines into a
 * VALUES table joined to Bas_PType_Price on pid and uid, and keeps only rows where the stored
 * price is positive and above the bill price. Every row the query returns becomes one remark line
 * through StrResult, with prices masked by permission. Any row makes the check fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using TelriDor.Web.Languages;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 销售单价低于商品定义售价校验
    /// </summary>
    public class AuditingReason_BillSalePriceDropdownProvider : AuditingReasonBase
    {
        public AuditingReason_BillSalePriceDropdownProvider(IDbContextFactory factory) : base(factory)
        {

        }

        /// <summary>
        /// 校验原来返回报文
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string StrResult(MatchPtypeItem item)
        {
            // The bill price shows only with sale-price permission on; the stored price shows
            // unless GetPricetypeLimit denies its column, and unknown columns are shown.
            string strSalePrice = Config.LimitSetting.LIMIT_CHECKSALEPRICE ? Config.DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString() : "****";
            string strPtypePrice = GetPricetypeLimit(GetPtypeColumnName()) ? Config.DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString() : "****";
            return string.Format("商品：{0},{1}：{2},{3}：{4}", item.PFullname, item.BillPriceName, strSalePrice, item.PtypePriceName, strPtypePrice);
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            List<MatchPtypeItem> items = new List<MatchPtypeItem>();
            dto = null;

            // Rows with Qty 0 do not count when NoNeedQtySave is set; getPtypeSql applies the same
            // filter, so both steps see the same lines.
            if (Data.Details == null || !Data.Details.Any(a => a != null && !(a.Qty == 0 && Config.UserConfigSetting.NoNeedQtySave)))
            {
                return false;
            }

            // Rows are read into a list with ToList before the using block disposes the context.
            using (IDbContext dbContext = DBFactory.Create())
            {
                string getPtypeSql = this.getPtypeSql();
                // Empty text means no line had a positive PID and MUID, so there is nothing to
                // query.
                if (string.IsNullOrEmpty(getPtypeSql))
                {
                    return false;
                }
                items = dbContext.Query<MatchPtypeItem>(getPtypeSql).ToList();
            }
            
            if (items.Count() <= 0)
            {
                return false;
            }

            bool isError = false;
            String showPriceName = "";
            List<string> results = new List<string>();
            // The SQL already kept only lines priced too low, so every returned row is a hit and
            // isError is true whenever rows came back.
            foreach (MatchPtypeItem item in items)
            {
                showPriceName = item.PtypePriceName;//显示自动匹配价名称
                results.Add(StrResult(item));
                isError = true;
            }
            if (isError)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                // ReasonText serves as a format string whose {0} is the price name; that name is
                // one constant in the query, so every row has the same one.
                dto.Reason =  string.Format(ReasonEntity.ReasonText, showPriceName);
                dto.Remarks = ResultListToString(results);
            }
            return isError;
        }

        public override string[] ReasonKey()
        {
            return new string[] 
            {
                AuditingReasonSet.BillPtypeSalePrice.ToString(),//校验单据销售金额小于当前商品自动匹配型售价
                AuditingReasonSet.BillPtypeSaleDiscountPrice.ToString(),//校验单据单价折后小于当前商品自动匹配型售价
                AuditingReasonSet.BillPtypeSaleTaxPrice.ToString(),//校验单据含税单价低于当前商品自动匹配型售价
            };
        }

    
        //获取价格属性名称源码
        private string getPtypeSql()
        {
            string pricetypename = this.GetPtypeColumnName();
            // Display name for the column, written into the query as the ptypepricename literal.
            string strpricetypename = PriceName_Lang.GetPriceSourceName(pricetypename);
            string strSaleprice = this.GetSalePriceName();
            string strKeyColumns = "pid,[uid],pfullname,billprice,billpricename";
            // The column name is put in brackets, with ] doubled, so it stays a single identifier.
            string safeColumnName = "[" + pricetypename.Replace("]", "]]") + "]";
            var iterator = Data.Details.Where(a => a != null && !(a.Qty == 0 && Config.UserConfigSetting.NoNeedQtySave)) ?? new List<AuditingReasonDetailsParams>();
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(string.Format(" SELECT  bp.pid,bp.uid, bp.{0} as ptypeprice,'{1}' as ptypepricename", safeColumnName, strpricetypename));
            strSql.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
            strSql.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
            strSql.AppendLine(string.Format("       SELECT {0}", strKeyColumns));
            strSql.AppendLine("       FROM ( values ");
            var index = 0;
            foreach (var details in iterator)
            {
                if (details == null)
                {
                    continue;
                }
                else if ((details.PID ?? 0) <= 0)
                {
                    continue;
                }
                else if ((details.MUID ?? 0) <= 0)
                {
                    continue;
                }
                var strConcat = index == 0 ? "" : ",";
                // A line with no source price is sent as 0, which is below any positive stored
                // price.
                decimal getValue = this.getPriceSourceValue(details) ?? 0;
                // Single quotes are doubled so the name stays inside its SQL literal.
                string fullname = (details.Fullname ?? "").Replace("'", "''");
                // Example row: "(12,3,'Tea',CAST(8.5 as numeric(28,8)),'销售单价' )"; only the first
                // row has no leading comma.
                strSql.AppendLine(string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )", strConcat, details.PID, details.MUID, fullname, getValue, strSaleprice));
                index++;
            }
            if (index == 0)
            {
                return string.Empty;
            }
            strSql.AppendLine(string.Format("         )tbData({0}) ", strKeyColumns));
            strSql.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");
            // Strict less-than: a bill price of 9.5 against a stored 10 is returned, 10 against 10
            // is not, and products with stored price 0 are never returned.
            strSql.AppendLine(string.Format(" WHERE  bp.{0} >0 AND  suc.billprice <  bp.{1} ", safeColumnName, safeColumnName));

            return strSql.ToString();
        }

        /// <summary>
        /// 获取自动匹配价的列名称
        /// </summary>
        /// <returns></returns>
        private string GetPtypeColumnName()
        {
            // The same column name drives the SQL column and the permission lookup in StrResult.
            return ReasonEntity.ReasonValue1.ToString();
        }

        //获取价格属性权限
        public bool GetPricetypeLimit(string ptypecolumnname)
        {
            // Maps a price column to its display permission; any name not listed here is allowed.
            switch (ptypecolumnname)
            {
                case "PreSalePrice1":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
                case "PreSalePrice2":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
                case "PreSalePrice3":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
                case "PreSalePrice4":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
                case "PreSalePrice5":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
                case "PreSalePrice6":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
                case "PreSalePrice7":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
                case "PreSalePrice8":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
                case "PreSalePrice9":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
                case "PreSalePrice10":
                    return Config.LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
                case "RetailPrice":
                    return Config.LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
                case "TopSalePrice":
                    return Config.LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
                case "LowSalePrice":
                    return Config.LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
                case "RecAmgSTypeSalePrice":
                    return Config.LimitSetting.LIMIT_CHECKREC_SALE_PRICE;
                case "RecAmgSTypeBuyPrice":
                    return Config.LimitSetting.LIMIT_CHECKRECPRICE;
                case "ReferCostPrice":
                    return Config.LimitSetting.LIMIT_REFERENCE_COSTPRICE;
                default:
                    return true;
            }
        }

        /// <summary>
        /// 获取单据销售价来源名称
        /// </summary>
        /// <returns></returns>
        private string GetSalePriceName()
        {
            // Label carried in each VALUES row as billpricename; an unlisted key gives empty text.
            if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSalePrice.ToString())
            {
                return "销售单价";
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleDiscountPrice.ToString())
            {
                return "销售折后单价";
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleTaxPrice.ToString())
            {
                return "销售含税单价";
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取销售价来源值
        /// </summary>
        /// <param name="details"></param>
        /// <returns></returns>
        private decimal? getPriceSourceValue(AuditingReasonDetailsParams details)
        {
            // Chooses the line price compared for the key; an unlisted key gives null, which
            // getPtypeSql sends as 0.
            if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSalePrice.ToString())
            {
                return details.MPrice;
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleDiscountPrice.ToString())
            {
                return details.MDiscountPrice;
            }
            else if (ReasonEntity.ReasonKey == AuditingReasonSet.BillPtypeSaleTaxPrice.ToString())
            {
                return details.MTaxPrice;
            }
            return null;
        }
    }
}
