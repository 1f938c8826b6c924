/*
 * Report data source for draft business bills. Query packs the page parameters into
 * stored-procedure parameters, runs Web_QueryDraftBill and keeps the distinct bill types of the
 * result in BillType. AddSummaryItems reads that BillType to decide whether the money and fee
 * summary columns show their sums or a "****" mask, so its choice reflects the most recent Query.
 * IsContain tests whether two comma-separated lists share any entry.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    [Serializable]
    public class DraftBillDataProvider : ReportMemoryDataSource<DraftBillPageParam>
    {
        /// <summary>
        /// Comma-joined distinct bill types from the last Query result; it starts empty and is read
        /// by AddSummaryItems.
        /// </summary>
        protected string BillType = "";

        public DraftBillDataProvider(DraftBillPageParam argument) :
            base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        protected override DataTable Query()
        {
            // Open bounds: a null minimum or maximum for total, price, discount or tax becomes
            // -999999999999 or 999999999999, so each range parameter always carries a number.
            var Falg = -999999999999L;
            var maxflag = 999999999999L;

            SqlDbParameters dbparams = new SqlDbParameters();
            dbparams.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            dbparams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbparams.Add("@StartDate", queryParams.StartDate);
            dbparams.Add("@EndDate", queryParams.EndDate);
            dbparams.Add("@SId", queryParams.Sid.AsEmptyIfNull());
            dbparams.Add("@DId", queryParams.Did.AsEmptyIfNull());
            dbparams.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            dbparams.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            dbparams.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            dbparams.Add("@KInid", queryParams.KInid.AsEmptyIfNull());
            dbparams.Add("@KOutid", queryParams.KOutid.AsEmptyIfNull());
            // The operator is taken from the session here, not from queryParams.OperatorId.
            dbparams.Add("@OperatorId", SessionManager.EID);
            dbparams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbparams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbparams.Add("@Kcsp", queryParams.Kcsp.AsEmptyIfNull());
            dbparams.Add("@Mintotal", queryParams.MinTotal ?? Falg);
            dbparams.Add("@Maxtotal", queryParams.MaxTotal ?? maxflag);
            // Yh and Hy are sent as 9 when unset.
            dbparams.Add("@Yh", queryParams.Yh != null ? queryParams.Yh : 9);
            dbparams.Add("@Hy", queryParams.Hy != null ? queryParams.Hy : 9);
            dbparams.Add("@MinPrice", queryParams.MinPrice ?? Falg);
            dbparams.Add("@MaxPrice", queryParams.MaxPrice ?? maxflag);
            dbparams.Add("@MinDiscount", queryParams.MinDiscount ?? Falg);
            dbparams.Add("@MaxDiscount", queryParams.MaxDiscount ?? maxflag);
            dbparams.Add("@MinTax", queryParams.MinTax ?? Falg);
            dbparams.Add("@MaxTax", queryParams.MaxTax ?? maxflag);
            dbparams.Add("@Ptypecategoryid", queryParams.PTypecategoryid.AsEmptyIfNull());
            dbparams.Add("@PID", queryParams.PID.AsEmptyIfNull());
            dbparams.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dbparams.Add("@Aid", queryParams.Aid.AsEmptyIfNull());
            dbparams.Add("@Wid", queryParams.Wid.AsEmptyIfNull());
            dbparams.Add("@FeePytype", queryParams.FeePaytype.AsEmptyIfNull());
            dbparams.Add("@FeeAid", queryParams.FeeAid.AsEmptyIfNull());
            dbparams.Add("@MakerCode", queryParams.MakerCode.AsEmptyIfNull());
            dbparams.Add("@MakerName", queryParams.MakerName.AsEmptyIfNull());
            // @UserCode and @FullName reuse MakerCode and MakerName, so they carry the same values
            // as @MakerCode and @MakerName.
            dbparams.Add("@UserCode", queryParams.MakerCode.AsEmptyIfNull());
            dbparams.Add("@FullName", queryParams.MakerName.AsEmptyIfNull());
            dbparams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbparams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            dbparams.Add("@IfAudit", queryParams.IfAudit.AsEmptyIfNull());
            dbparams.Add("@ReverseAudit", queryParams.ReverseAudit);
            dbparams.Add("@diyconditon", queryParams.DiyConditon);
            // The using block disposes the context once the table has been read.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var ret = ctx.QueryDataTable("Web_QueryDraftBill", dbparams, commandType: CommandType.StoredProcedure);
                // Takes each row's billtype as text, drops duplicates and joins with commas; for
                // example, rows typed 11, 34 and 11 give a list holding 11 and 34 once each.
                var billTypes = ret.Select().Select(row => row["billtype"].ToString()).ToList().Distinct().ToList();
                this.BillType = string.Join(",", billTypes.ToArray());
                return ret;
            }
        }

        /// <summary>
        /// Replaces the stored parameters with the given object as a whole.
        /// </summary>
        public override void SetQueryParams(DraftBillPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// Quantity and the money-in totals are always summed; only the money and fee columns below
        /// depend on permissions.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("mtotalinmoney");
            items.Add("molingmoney");
            items.Add("ntotalinmoney");
            // When the session EID equals 2, the price limit settings are not consulted and the
            // sums are always added.
            if (SessionManager.EID != 2)
            {
                // Masks when the cost-price limit is off and any result bill type is in the first
                // list, or the sale-price limit is off and one is in the second; for example,
                // BillType "11,34" with LIMIT_CHECKCOSTPRICE false matches on 34.
                if ((!LimitSetting.LIMIT_CHECKCOSTPRICE && this.IsContain("34,6,145,17,21,57,144,146,147,157,161,173,174,187,188,201,202,9,14,400,401,16,23,703,704,705,706,802,803,807,711,712", this.BillType))
                || (!LimitSetting.LIMIT_CHECKSALEPRICE && this.IsContain("11,45,160,305,215", this.BillType)))
                {
                    // All six money and fee columns are masked together, never one at a time.
                    items.Add("totalmoney", "****");
                    items.Add("mtotalmoney", "****");
                    items.Add("totalfee", "****");
                    items.Add("totalpayfee", "****");
                    items.Add("ntotalfee", "****");
                    items.Add("ntotalpayfee", "****");
                }
                else
                {
                    items.Add("totalmoney");
                    items.Add("mtotalmoney");
                    items.Add("totalfee");
                    items.Add("totalpayfee");
                    items.Add("ntotalfee");
                    items.Add("ntotalpayfee");
                }
            }
            else
            {
                items.Add("totalmoney");
                items.Add("mtotalmoney");
                items.Add("totalfee");
                items.Add("totalpayfee");
                items.Add("ntotalfee");
                items.Add("ntotalpayfee");
            }
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Returns true at the first target entry found among the source entries, splitting the
        /// source again for each target entry; matching is exact string equality, so " 34" does not
        /// match "34". For example, source "11,45" with target "34,45" returns true on 45.
        /// </summary>
        public bool IsContain(string source, string target)
        {
            foreach (string s in target.Split(','))
            {
                if (source.Split(',').Contains(s))
                {
                    return true;
                }
            }
            return false;
        }

        public override string reportName()
        {
            return "业务草稿";
        }
    }
}
