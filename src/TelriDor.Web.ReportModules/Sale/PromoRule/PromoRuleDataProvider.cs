/*
 * Loads the promotion-rule grid by running the Web_SearchPromoRule stored procedure with every
 * filter from PromoRulePageParam plus the current user's EID, and hands the resulting DataTable to
 * the MemoryDataProviderBase machinery. SetQueryParams replaces the stored filters, and the next
 * Query call uses the new ones.
 */
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using JalviTec.ORM;
using System;
using System.Data;
namespace TelriDor.Web.ReportModules.Sale.PromoRule
{
    [Serializable]
    public class PromoRuleDataProvider : MemoryDataProviderBase<PromoRulePageParam>
    {
        /// <summary>
        /// Binds the provider to the session's connection string and to the initial page
        /// parameters.
        /// </summary>
        public PromoRuleDataProvider(PromoRulePageParam queryParams) :
        base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        { }

        /// <summary>
        /// Every filter is passed as-is, nulls and empty strings included, so any defaulting or
        /// matching is up to the procedure; the context is disposed once the table is read.
        /// </summary>
        protected override DataTable Query()
        {
            using (var conn = this.DbContextFactory.Create()) { 
            var ps = new SqlDbParameters();
            ps.Add("@BillCode", queryParams.BillCode);
            ps.Add("@FullName", queryParams.FullName); 
            ps.Add("@SID", queryParams.SID);
            ps.Add("@PromotionType", queryParams.PromotionType);
            ps.Add("@State1", queryParams.State1);
            ps.Add("@State2", queryParams.State2);
            ps.Add("@State3", queryParams.State3);
            ps.Add("@C1", queryParams.C1);
            ps.Add("@C2", queryParams.C2);
            ps.Add("@C3", queryParams.C3);
            ps.Add("@Comment", queryParams.Comment);
            ps.Add("@BStartDate", queryParams.BStartDate);
            ps.Add("@BEndDate", queryParams.BEndDate);
            ps.Add("@EStartDate", queryParams.EStartDate);
            ps.Add("@EEndDate", queryParams.EEndDate);
            ps.Add("@KID", queryParams.KID);
            ps.Add("@EID", queryParams.EID);
            ps.Add("@VIPCard", queryParams.VIPCard);
            ps.Add("@PID", queryParams.PID);
            ps.Add("@Maker", queryParams.Maker);
            ps.Add("@CreateStartDate", queryParams.CreateStartDate);
            ps.Add("@CreateEndDate", queryParams.CreateEndDate);
            ps.Add("@Auditor", queryParams.Auditor);
            ps.Add("@AuditStartDate", queryParams.AuditStartDate);
            ps.Add("@AuditEndDate", queryParams.AuditEndDate);
            ps.Add("@InvalidMan", queryParams.InvalidMan);
            ps.Add("@InvalidStartDate", queryParams.InvalidStartDate);
            ps.Add("@InvalidEndDate", queryParams.InvalidEndDate);
            // @EID is the page's filter value, while @OperatorID is always the logged-in user's
            // EID taken from the session.
            ps.Add("@OperatorID", SessionManager.EID);
                // The query is made with isNoLock set to true.
                return conn.QueryDataTable("Web_SearchPromoRule", ps, isNoLock: true);
            }
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(PromoRulePageParam argument)
        {
            // Only swaps the reference; nothing is re-queried at this point.
            queryParams = argument;
        }
    }
}
