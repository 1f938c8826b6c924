/*
 * Flags bill lines whose chosen purchase price is above the product's preset buy price for the
 * bill's trading partner. It derives from the minimum-price provider and reuses that class's
 * partner lookup, price choice and inline-table SQL. It changes only the price column set, the
 * comparison direction, the labels and the reason key. HandleExecute reads the partner's buy price
 * type and maps it to a Bas_PType_Price column. It sends the usable bill lines as a VALUES table
 * joined on product and unit, and turns each returned row into one message line. A dto is built
 * only when at least one line is above its preset.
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
    /// 单据,超往来单位最高采购额
    /// </summary>
    public class AuditingReason_BtypeMaxApplyMoneyProvider : AuditingReason_BtypeMinApplyMoneyProvider
    {
        /// <summary>
        /// The factory goes to the base, where HandleExecute reads it back through DBFactory to
        /// open its own connection.
        /// </summary>
        public AuditingReason_BtypeMaxApplyMoneyProvider(IDbContextFactory factory):base(factory)
        {

        }
    
        /// <summary>
        /// Builds one message line for a flagged product. It is private, so HandleExecute here
        /// calls this copy and not the one in the base class.
        /// </summary>
        private string StrResult(MatchPtypeItem item)
        {
            string strBillPrice, strPtypePrice;
            // && binds tighter than ||, so prices are masked on purchase bills when
            // LIMIT_CHECKCOSTPRICE is off, or on sale and retail bills when LIMIT_CHECKSALEPRICE
            // is off; any other bill type always shows the numbers.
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
                // Both prices are rounded with the configured price digits before they are shown.
                strBillPrice = DigitConfigSetting.FormaDigit(item.BillPrice, DigitType.Price).ToString();
                strPtypePrice = DigitConfigSetting.FormaDigit(item.PtypePrice, DigitType.Price).ToString();
            }
            // Example: bill price 12 against preset 10 in column PreBuyPrice2 gives
            // "商品：name,采购单价：12,预设进价2：10".
            return string.Format("商品：{0},{1}：{2},{3}：{4}",
                 item.PFullname,
                 item.BillPriceName,
                 strBillPrice,
                item.PtypePriceName,
                 strPtypePrice
                 );
        }
    
        /// <summary>
        /// The maximum's own key (the minimum provider's key would keep this check from running)
        /// </summary>
        public override string[] ReasonKey()
        {
            return new string[]
            {
                AuditingReasonSet.BtypeMaxApplyMoney.ToString()
            };
        }

        /// <summary>
        /// Every early exit returns false and leaves dto null; only a non-empty query result yields
        /// true with a filled dto.
        /// </summary>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            List<MatchPtypeItem> list = new List<MatchPtypeItem>();
            string BuyPriceName = GetBuyPriceName();
            dto = null;
            using (var db = base.DBFactory.Create())
            {
                // A null result means no partner row was found; missing type values arrive as 0
                // because of ISNULL, and the next check rejects them.
                dynamic pricetype = GetBtypePriceSourceType(db);
                if (pricetype == null)
                    return false;
                int buyPriceType = (int)pricetype.buypricetype;
                if (buyPriceType <= 0)
                    return false;
                // Only types 1 to 7 have a column; any other positive value returns null, and the
                // check is skipped.
                FieldValue<string> info = GetPreSetBuyPriceValue(buyPriceType);
                if (info == null)
                {
                    return false;
                }

                // A null detail list is treated as empty, which leaves totalIdx at 0 and returns
                // before any query runs.
                IList<AuditingReasonDetailsParams> details = Data.Details ?? new List<AuditingReasonDetailsParams>();

                // This list names the inner SELECT and also the tbData alias further down, so both
                // uses must keep the same column order.
                var asColumns = "pid,[uid],pfullname,billprice,billpricename";
                StringBuilder sql = new StringBuilder();

                #region sql

                // info.Value is spliced in as a column name and comes only from the fixed mapping
                // below; info.Remarks becomes the preset label in the message.
                sql.AppendLine(string.Format(" SELECT  bp.pid,bp.uid, bp.{0} as ptypeprice,'{1}' as ptypepricename", info.Value, info.Remarks));
                sql.Append("             ,suc.billprice,suc.billpricename,suc.pfullname ");
                sql.AppendLine(" FROM Bas_PType_Price bp  INNER JOIN ( ");
                sql.AppendLine(string.Format("       SELECT {0}", asColumns));
                sql.AppendLine("       FROM ( values ");
                int totalIdx = 0;
                foreach (var item in details)
                {
                    if (item == null) continue;
                    // The join matches on both product and unit, so lines without a positive id
                    // for either are left out.
                    if (!(item.PID > 0) || !(item.MUID > 0))
                        continue;
                    // Every row after the first is prefixed with a comma to form a valid VALUES
                    // list.
                    string rowIdx = totalIdx > 0 ? "," : "";
                    var price = GetPriceValue(item) ?? 0;

                    // The name is quoted by doubling single quotes; a null price is written as 0,
                    // which is never above a positive preset.
                    sql.AppendLine(
                          string.Format("{0}({1},{2},'{3}',CAST({4} as numeric(28,8)),'{5}' )"
                          , rowIdx, item.PID, item.MUID, (item.Fullname ?? "").Replace("'", "''")
                          , price, BuyPriceName
                          ));
                    // If every line is skipped, totalIdx stays 0 and no query runs.
                    totalIdx++;
                }
                if (totalIdx == 0)
                    return false;
                sql.AppendLine(string.Format("         )tbData({0}) ", asColumns));
                sql.AppendLine(" )  suc ON  bp.PID=suc.pid AND bp.UID=suc.uid ");
                // bp>0 ignores presets that are not set; the test is strictly greater, so bill 12
                // against preset 10 is flagged, bill 10 against 10 is not, and any price against
                // preset 0 is not.
                sql.AppendLine(string.Format(" WHERE bp.{0}>0 AND  suc.billprice > bp.{1} ", info.Value, info.Value));
                #endregion

                // Each matching bill line gives its own row, so two lines for the same product and
                // unit produce two messages.
                list = db.Query<MatchPtypeItem>(sql.ToString()).ToList();
            }
            if (!(list.Count() > 0))
            {
                return false;
            }
            bool hasErrors = false;
            List<string> matchList = new List<string>();
            foreach (var item in list)
            {
                matchList.Add(StrResult(item));
                hasErrors = true;
            }
            if (hasErrors)
            {
                // ReasonText is formatted with the bill price label as its {0} argument.
                dto = new AuditingReasonVerifyDto()
                {
                    AuditingID = ReasonEntity.AuditingID,
                    AuditingLevel = ReasonEntity.AuditingLevel,
                    AuditingStepID = ReasonEntity.AuditingStepID,
                    Reason = string.Format(ReasonEntity.ReasonText, BuyPriceName),
                    Remarks = ResultListToString(matchList)
                };
            }
            return hasErrors;
        }

        /// <summary>
        /// Chooses the same field as GetPriceValue, so the label matches the price that was
        /// compared; any ReasonValue1 other than the two names gives the plain unit price label.
        /// </summary>
        string GetBuyPriceName()
        {
            string reasonValue = ReasonEntity.ReasonValue1.ToString() ?? "";
            switch (reasonValue)
            {

                case "MDiscountPrice": return "采购折后单价";
                case "MTaxPrice": return "采购含税单价";
                default: return "采购单价";
            }
        }

        /// <summary>
        /// 根据预设进价参数类型取预设进价
        /// </summary>
        /// <param name="priceType">1:预设进价1,2:预设进价2,3:预设进价3,4:预设进价4,5:预设进价5,6:最高进价,7:零售价,)</param>
        /// <returns></returns>
        private FieldValue<string> GetPreSetBuyPriceValue(int priceType)
        {
            // Maps the partner's buy price type to a price column and a display label; 1 to 5 are
            // the numbered presets, 6 is TopBuyPrice and 7 is RetailPrice.
            FieldValue<string> info = new FieldValue<string>();
            switch (priceType)
            {
                case 1:
                    info.Value = "PreBuyPrice1";
                    info.Remarks = string.Format("预设进价{0}", priceType);
                    break;
                case 2:
                    info.Value = "PreBuyPrice2";
                    info.Remarks = string.Format("预设进价{0}", priceType);
                    break;
                case 3:
                    info.Value = "PreBuyPrice3";
                    info.Remarks = string.Format("预设进价{0}", priceType);
                    break;
                case 4:
                    info.Value = "PreBuyPrice4";
                    info.Remarks = string.Format("预设进价{0}", priceType);
                    break;
                case 5:
                    info.Value = "PreBuyPrice5";
                    info.Remarks = string.Format("预设进价{0}", priceType);
                    break;
                case 6:
                    info.Value = "TopBuyPrice";
                    info.Remarks = "最高进价";
                    break;
                case 7:
                    info.Value = "RetailPrice";
                    info.Remarks = "零售价";
                    break;
                // A null result makes HandleExecute return false with no query.
                default: info = null; break;

            }
            return info;
        }
    }

}
