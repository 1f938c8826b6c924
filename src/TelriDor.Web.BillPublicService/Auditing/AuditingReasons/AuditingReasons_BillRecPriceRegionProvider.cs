/*
 * Flags a bill whose goods are priced away from their recommended buy or sale price by a
 * percentage inside the configured range. HandleExecute parses the range from ReasonValue1 and
 * ReasonValue2 and filters the detail rows. It then loads recommended prices through GetEnities
 * and compares each row's discounted price, as a percentage deviation, against the range.
 * IsBuyBill and IsSaleBill choose which price column is read; any other bill type gets no prices
 * and so never triggers. Each flagged row adds one line to the remarks.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto.AuditDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 商品价格审核
    /// </summary>
    public class AuditingReasons_BillRecPriceRegionProvider : AuditingReasonBase
    {
        public AuditingReasons_BillRecPriceRegionProvider
            (IDbContextFactory factory)
            : base(factory)
        {
        }
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            decimal mult = 100;
            dto = null;
            decimal? beginValue = GetRegionBeginValue();
            decimal? endValue = GetRegionEndValue();
            // With neither bound parsed there is nothing to compare against, so the reason cannot
            // trigger.
            if (!beginValue.HasValue && !endValue.HasValue) return false;
            string reasonText = "";
            // withable records which bounds exist: 1 means lower only, 2 upper only and 3 both;
            // every bound is inclusive.
            var withable = 0;
            if (beginValue.HasValue && !endValue.HasValue)
            {
                withable = 1;
                reasonText = string.Format("{0}大于等于{1}审核", ReasonEntity.ReasonTitle, beginValue);
            }
            else if (!beginValue.HasValue && endValue.HasValue)
            {
                withable = 2;
                reasonText = string.Format("{0}小于等于{1}审核", ReasonEntity.ReasonTitle, endValue);
            }
            else if (beginValue.HasValue && endValue.HasValue)
            {
                withable = 3;
                reasonText = string.Format("{0}从{1}至{2}审核", ReasonEntity.ReasonTitle, beginValue, endValue);
            }

            // Gift rows, and rows whose price comes from one of these promotion or member pricing
            // sources, are left out, so only ordinary prices are compared.
            var excludePrices = new List<string> { "特价促销", "商品打折促销", "立减促销", "会员折扣", "会员价格" };
            List<AuditingReasonDetailsParams> details = (this.Data.Details ?? Enumerable.Empty<AuditingReasonDetailsParams>()).Where(a =>
            a != null && a.IsGift == false && !excludePrices.Contains(a.PriceSource)).ToList() ?? new List<AuditingReasonDetailsParams>();

            List<string> outResult = new List<string>();
            bool IsAudit = false;
            List<enity> ptypees = this.GetEnities(details);
            for (var i = 0; i < details.Count; i++)
            {
                AuditingReasonDetailsParams ptypeDetail = details[i];
                if (ptypeDetail == null) continue;
                // Rows with no discounted price, or with no recommended price for their PID and
                // unit, are skipped.
                if (!ptypeDetail.MDiscountPrice.HasValue) continue;
                enity bas_PType_Price = ptypees.FirstOrDefault(a => a.PID == ptypeDetail.PID && a.UID == ptypeDetail.MUID);
                if (bas_PType_Price == null) continue;
                // RecPrice cannot be zero here, since GetEnities filters zero prices out in SQL.
                // Example: a discounted price of 110 against a recommended 100 gives (110 - 100) /
                // 100 = 0.1, times 100 = 10; with only a lower bound of 5 the row is flagged, and
                // with only an upper bound of 5 it is not.
                var percnt = (ptypeDetail.MDiscountPrice - bas_PType_Price.RecPrice) / bas_PType_Price.RecPrice;
                var pct = percnt * mult;
                var isAudit = false;
                if (withable == 1)
                {
                    //大于审核
                    isAudit = pct >= beginValue;
                }
                else if (withable == 2)
                {
                    //小于审核
                    isAudit = pct <= endValue;
                }
                else if (withable == 3)
                {
                    //区间审核
                    isAudit = (pct >= beginValue && pct <= endValue);
                }
                if (isAudit)
                {
                    // The remark shows the product name and the rate, formatted as a percentage by
                    // DigitConfigSetting.
                    outResult.Add(string.Format("商品：{0},差额率{1}", ptypeDetail.Fullname, TelriDor.Web.Config.DigitConfigSetting.FormaDigit(pct ?? 0, DigitType.Percentage)));
                    IsAudit = true;
                }
            }
            if (IsAudit)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                dto.Reason = reasonText;
                dto.Remarks = this.ResultListToString(outResult);
            }
            return IsAudit;
        }

        List<enity> GetEnities(IList<AuditingReasonDetailsParams> detailsParams)
        {
            string FieldName = string.Empty;
            // Purchase bill types read the recommended buy price column and sale bill types the
            // recommended sale price column.
            if (this.IsBuyBill(this.Data.BillType))
            {
                FieldName = "RecAmgSTypeBuyPrice";
            }
            else if (this.IsSaleBill(this.Data.BillType))
            {
                FieldName = "RecAmgSTypeSalePrice";
            }
            else
            {
                return new List<enity>();
            }
            // Products and units are passed as comma-joined distinct lists and split in SQL, so
            // returned rows pair any listed PID with any listed UID; HandleExecute therefore
            // matches PID and unit again for each detail row.
            string sql = string.Format(@"select PID,UID,{0} RecPrice from Bas_PType_Price where pid in (select a from dbo.f_split(@pids,',')) and {1}<>0 and UID in (select a from dbo.f_split(@uids,','))", FieldName, FieldName);
            var p = new SqlDbParameters();
            p.Add("@pids", string.Join(",", detailsParams.Select(a => a.PID).Distinct()));
            p.Add("@uids", string.Join(",", detailsParams.Select(a => a.MUID).Distinct()));
            using (var db = this.DBFactory.Create())
            {
                return db.Query<enity>(sql, p).ToList();
            }
        }

        decimal? GetRegionBeginValue()
        {
            // Text that does not parse as a decimal, including an empty or null value, counts as
            // no lower bound.
            var strReasonValue1 = (this.ReasonEntity.ReasonValue1 ?? "").ToString();
            decimal decRy1;
            if (decimal.TryParse(strReasonValue1, out decRy1))
            {
                return (decimal?)decRy1;
            }

            return (decimal?)null;
        }
        decimal? GetRegionEndValue()
        {
            // The upper bound is parsed the same way from ReasonValue2.
            var strReasonValue2 = (this.ReasonEntity.ReasonValue2 ?? "").ToString();
            decimal decRy2;
            if (decimal.TryParse(strReasonValue2, out decRy2))
            {
                return (decimal?)decRy2;
            }
            return (decimal?)null;
        }


        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.RecentlyBuyPriceDifferenceRate.ToString(), AuditingReasonSet.RecentlySalePriceDifferenceRate.ToString() };

        }
        public bool IsBuyBill(BillType type)
        {
            List<BillType> buyBills = new List<BillType> {
                BillType.PurchaseDelivery,
                BillType.PurchaseBill,
                BillType.PurchaseReturned,
            };
            return buyBills.Contains(type);

        }

        bool IsSaleBill(BillType type)
        {

            List<BillType> saleBills = new List<BillType> {
                BillType.SalesDelivery,
                BillType.PriceChange,
                BillType.AccountReceivable,
                BillType.SALEGOODS_EXCHANGE_VCHTYPE,
            };
            return saleBills.Contains(type);
        }
    }
    /// <summary>
    /// Row shape for the price query; the PID and UID columns and the RecPrice alias bind to these
    /// properties.
    /// </summary>
    class enity
    {
        public int PID { set; get; }
        public int UID { set; get; }
        public decimal RecPrice { set; get; }
    }
}
