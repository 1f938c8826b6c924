/*
 * Flags bill lines whose chosen sale price is below the product's preset sale price for the bill's
 * trading partner. It also holds the helpers the maximum provider inherits: the partner price-type
 * lookup, the choice of which bill price to compare, and the FieldValue pair. HandleExecute reads
 * the partner's sale price type, maps it to one of thirteen Bas_PType_Price columns, and writes
 * the usable detail lines into a VALUES table. That table is joined to the product prices by
 * product and unit id. Each row the query returns becomes one message line, and all of them go
 * into the dto's remarks. MatchPtypeItem is the row shape the query result is mapped to.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据,低于往来单位最低购销价
    /// 售价低于往来单位预设售价时提示
    /// </summary>
    public class AuditingReason_BtypeMinApplyMoneyProvider : AuditingReasonBase
    {
        /// <summary>
        /// The factory goes to AuditingReasonBase and is read back through DBFactory when
        /// HandleExecute opens its connection.
        /// </summary>
        public AuditingReason_BtypeMinApplyMoneyProvider(IDbContextFactory factory):base(factory)
        {

        }
        /// <summary>
        /// Every early exit returns false with dto left null: no partner row, a type of 0 or less,
        /// an unmapped type, or no usable detail line.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            List<MatchPtypeItem> list = new List<MatchPtypeItem>();

            string SalePriceName = GetSalePriceName();
            dto = null;
            using (var db = base.DBFactory.Create())
            {
                dynamic pricetype = GetBtypePriceSourceType(db);
                if (pricetype == null)
                    return false;
                // salepricetype comes back as 0 when the partner has none set, and that stops the
                // check here.
                int salePriceType = (int)pricetype.salepricetype;
                if (salePriceType <= 0)
                    return false;
                // Only types 1 to 13 map to a column; anything else returns null.
                FieldValue<string> info = GetPreSetPriceValue(salePriceType);
                if (info == null)
                {
                    return false;
                }

                // A null detail list counts as empty, so totalIdx stays 0 and no query is sent.
                IList<AuditingReasonDetailsParams> details = Data.Details ?? new List<AuditingReasonDetailsParams>();

                // The same list names the inner SELECT and the tbData alias, so the two must keep
                // the same column order.
                var asColumns = "pid,[uid],pfullname,billprice,billpricename";
                StringBuilder sql = new StringBuilder();

                #region sql

                // The price column name is spliced into the SQL and comes only from the fixed
                // mapping in GetPreSetPriceValue.
                sql.AppendLine(string.Format(" SELECT  bp.pid,bp.uid, bp.{0} as ptypeprice,'{1}' as ptypepricename", info.Value, info.Remarks));
                sql.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
                sql.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
                sql.AppendLine(string.Format("       SELECT {0}", asColumns));
                sql.AppendLine("       FROM ( values ");

                int totalIdx = 0;
                foreach (var item in details)
                {
                    if (item == null) continue;
                    // The join needs both product id and unit id, so lines missing either are
                    // dropped.
                    if (!(item.PID > 0) || !(item.MUID > 0))
                        continue;
                    string rowIdx = totalIdx > 0 ? "," : "";
                    // A null price is compared as 0, as the sale price dropdown check does.
                    var price = GetPriceValue(item) ?? 0;

                    // Example row after the first: ,(101,2,'Tea',CAST(8 as numeric(28,8)),'销售单价'
                    // ), with the comma added because totalIdx is already above 0.
                    sql.AppendLine(
                          string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )"
                          , rowIdx, item.PID, item.MUID, (item.Fullname ?? "").Replace("'", "''")
                          , price, SalePriceName 
                          ));
                    totalIdx++;
                }
                if (totalIdx == 0)
                    return false;

                sql.AppendLine(string.Format("         )tbData({0}) ", asColumns));
                sql.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");
                // Unset presets (0) are ignored, and the test is strictly less: bill 8 against
                // preset 10 is flagged, and bill 10 against 10 is not.
                sql.AppendLine(string.Format(" WHERE  bp.{0}>0 AND suc.billprice <  bp.{1} ", info.Value, info.Value));
                #endregion

                // Each matching detail line is its own row, so repeated product and unit pairs
                // each produce a message.
                list = db.Query<MatchPtypeItem>(sql.ToString()).ToList();
            }
            if (!(list.Count() > 0))
            {
                return false;
            }
            bool hasErrors = false;
            List<string> matchList = new List<string>();
            foreach (var item in list )
            {
                matchList.Add(StrResult(item));
                hasErrors = true;
            }
            if (hasErrors)
            {
                // ReasonText takes the sale price label as {0}; Remarks joins one StrResult line
                // per flagged row.
                dto = new AuditingReasonVerifyDto()
                {
                    AuditingID = ReasonEntity.AuditingID,
                    AuditingLevel = ReasonEntity.AuditingLevel,
                    AuditingStepID = ReasonEntity.AuditingStepID,
                    Reason = string.Format(ReasonEntity.ReasonText, SalePriceName),
                    Remarks = ResultListToString(matchList)
                };
            }
            return hasErrors;
        }

        /// <summary>
        /// Prices are shown as "****" for purchase bills when LIMIT_CHECKCOSTPRICE is off, or for
        /// sale and retail bills when LIMIT_CHECKSALEPRICE is off; &amp;&amp; binds before ||, and
        /// other bill types always show formatted digits.
        /// </summary>
        private string StrResult(MatchPtypeItem item)
        {
            string strBillPrice, strPtypePrice;
            if (
                    (
                        Data.BillType == Models.BillType.BUYBACK_VCHTYPE
                        || Data.BillType == Models.BillType.BUY_VCHTYPE
                        || Data.BillType == Models.BillType.BUYORDER_VCHTYPE
                        || Data.BillType == Models.BillType.BUYGOODS_EXCHANGE_VCHTYPE
                    ) && !LimitSetting.LIMIT_CHECKCOSTPRICE
                    || (
                        Data.BillType == Models.BillType.SALEBACK_VCHTYPE
                        || Data.BillType == Models.BillType.SALE_VCHTYPE
                        || Data.BillType == Models.BillType.SALEORDER_VCHTYPE
                        || Data.BillType == Models.BillType.SALEGOODS_EXCHANGE_VCHTYPE
                        || Data.BillType == Models.BillType.RETAILSALE_VCHTYPE
                        || Data.BillType == Models.BillType.RetailBackBill
                    ) && !LimitSetting.LIMIT_CHECKSALEPRICE
               )
            {
                strBillPrice = strPtypePrice = "****";
            }
            else
            {
                strBillPrice = DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString();
                strPtypePrice = DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString();
            }
            return string.Format("商品：{0},{1}：{2},{3}：{4}",
                 item.PFullname,
                 item.BillPriceName,
                 strBillPrice,
                item.PtypePriceName,
                 strPtypePrice
                 );
        }

     

        /// <summary>
        /// Shared with the maximum provider. ReasonValue1 selects the discounted price, the
        /// tax-inclusive price or, for any other value, the plain price; the result is null when
        /// that field is empty.
        /// </summary>
        protected decimal? GetPriceValue(AuditingReasonDetailsParams pars)
        {
            string reasonValue = ReasonEntity.ReasonValue1.ToString() ?? "";
            switch (reasonValue)
            {
                case "MDiscountPrice": return pars.MDiscountPrice;
                case "MTaxPrice": return pars.MTaxPrice;
                default: return pars.MPrice;
            }
        }


        /// <summary>
        /// The label follows the same switch as GetPriceValue, so the message names the price that
        /// was actually compared.
        /// </summary>
        string GetSalePriceName()
        {
            string reasonValue = ReasonEntity.ReasonValue1.ToString() ?? "";
            switch (reasonValue)
            {
                case "MDiscountPrice": return "销售折后单价";
                case "MTaxPrice": return "销售含税单价";
                default: return "销售单价";
            }
        }

        /// <summary>
        /// The maximum provider overrides this with its own key.
        /// </summary>
        public override string[] ReasonKey()
        {
            return new string[]
            {
                AuditingReasonSet.BtypeMinApplyMoney.ToString()
            };
        }

     
        /// <summary>
        /// 根据预设售价参数类型取预设售价
        /// </summary>
        /// <param name="priceType">1~10:预设售价1..10,11:零售价,12:最高售价,13:最低售价 </param>
        /// <returns></returns>
        private FieldValue<string> GetPreSetPriceValue(int priceType)
        {
            // Maps the partner's sale price type to a column and label: 1 to 10 are the numbered
            // presets, 11 is RetailPrice, 12 is TopSalePrice and 13 is LowSalePrice.
            FieldValue<string> info = new FieldValue<string>();
            switch (priceType)
            {
                case 1:
                    info.Value = "PreSalePrice1";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 2:
                    info.Value = "PreSalePrice2";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 3:
                    info.Value = "PreSalePrice3";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 4:
                    info.Value = "PreSalePrice4";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 5:
                    info.Value = "PreSalePrice5";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 6:
                    info.Value = "PreSalePrice6";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 7:
                    info.Value = "PreSalePrice7";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 8:
                    info.Value = "PreSalePrice8";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 9:
                    info.Value = "PreSalePrice9";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 10:
                    info.Value = "PreSalePrice10";
                    info.Remarks = string.Format("预设售价{0}", priceType);
                    break;
                case 11:
                    info.Value = "RetailPrice";
                    info.Remarks = "零售价";
                    break;
                case 12:
                    info.Value = "TopSalePrice";
                    info.Remarks = "最高售价";
                    break;
                case 13:
                    info.Value = "LowSalePrice";
                    info.Remarks = "最低售价";
                    break;
                // A null here makes HandleExecute return false before building any SQL.
                default: info = null; break;
            }
            return info;
        }


        /// <summary>
        /// 获取往来单位业务参数
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        protected dynamic GetBtypePriceSourceType(IDbContext db)
        {
            // Reads both the sale and the buy price type in one row, so each provider takes the
            // field it needs; ISNULL turns missing settings into 0.
            string sql = "SELECT TOP 1 ISNULL(salepricetype,0 ) as salepricetype , ISNULL(BuyPriceType,0) as buypricetype,bid FROM Bas_BType where BID=@bid";

            // The result is null when no partner row has this BID; callers read the salepricetype
            // and buypricetype aliases by name, so those aliases must stay as written.
            return db.QueryFirstOrDefault(sql, new { bid = Data.BID });
        }

        /// <summary>
        /// Pairs a price column name (Value) with the label shown in messages (Remarks).
        /// </summary>
        public class FieldValue<T>
        {
            public T Value { get; set; }

            public string Remarks { get; set; }
        }
    }

    /// <summary>
    /// Filled from the columns the two providers' queries select, so its property names must match
    /// those column aliases.
    /// </summary>
    public class MatchPtypeItem
    {
        public int PID { get; set; }
        public string PFullname { get; set; }
        public string BillPriceName { get; set; }
        public decimal BillPrice { get; set; }
        public string PtypePriceName { get; set; }
        public decimal PtypePrice { get; set; }
    }

}
