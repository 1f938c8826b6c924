/*
 * Searches ask and response bills for a selector through Web_SearchAskResponseIndex, building the
 * parameter list from SelectAskResponseBillPageParam and filling in defaults for missing values.
 * Query and reportName both read the parameter object last given to the constructor or
 * SetQueryParams, so the report name follows the current bill type.
 */
using System;
using System.Data;
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 内销询价单/内销报价单选择器
    /// </summary>
    [Serializable]
    public class SelectAskResponseBillDataProvider : ReportMemoryDataSource<SelectAskResponseBillPageParam>
    {
        public SelectAskResponseBillDataProvider(SelectAskResponseBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        protected override System.Data.DataTable Query()
        {
            // Today comes from the server clock in yyyy-MM-dd form. With StartDate and EndDate
            // both null, the range runs from today to today.
            string Today = DateTime.Now.ToString("yyyy-MM-dd");
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@intOperatorID", queryParams.OperatorId);
            dbParameters.Add("@oldBillType", queryParams.SourceBillType);
            dbParameters.Add("@intAskResponseState", queryParams.AskResponseState);
            dbParameters.Add("@intBillType", queryParams.BillType);
            dbParameters.Add("@datStartDate", queryParams.StartDate != null ? queryParams.StartDate : Today);
            dbParameters.Add("@datEndDate", queryParams.EndDate != null ? queryParams.EndDate : Today);
            // Unlike the bill date range, missing effect and expire bounds become empty strings
            // rather than today's date.
            dbParameters.Add("@effectDateFrom", queryParams.EffectDateFrom != null ? queryParams.EffectDateFrom : "");
            dbParameters.Add("@effectDateTo", queryParams.EffectDateTo != null ? queryParams.EffectDateTo : "");
            dbParameters.Add("@expireDateFrom", queryParams.ExpireDateFrom != null ? queryParams.ExpireDateFrom : "");
            dbParameters.Add("@expireDateTo", queryParams.ExpireDateTo != null ? queryParams.ExpireDateTo : "");
         
            // ReachDate, IfAudit, SID and, further down, CID pass through unchanged even when
            // null, while the text and identifier filters are turned from null into empty strings.
            dbParameters.Add("@ReachDate", queryParams.ReachDate);
            dbParameters.Add("@IfAudit", queryParams.IfAudit);
            dbParameters.Add("@SID", queryParams.SID);
            dbParameters.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
            dbParameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            dbParameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            dbParameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            dbParameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            dbParameters.Add("@CID", queryParams.Cid);
            dbParameters.Add("@KID", queryParams.kid.AsEmptyIfNull());
            dbParameters.Add("@chvBillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParameters.Add("@comment", queryParams.Comment.AsEmptyIfNull());
            dbParameters.Add("@explain", queryParams.Explain.AsEmptyIfNull());
            dbParameters.Add("@ARID", queryParams.ARID.AsEmptyIfNull());
            dbParameters.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull());
            //是否只查询保证金未到款
            dbParameters.Add("@IsDepositUnpaid", queryParams.IsUnDeposit);
            dbParameters.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            
            // DiyConditon gets the same null-to-empty handling, through an explicit IsNullOrEmpty
            // check instead of AsEmptyIfNull.
            dbParameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty()?"":queryParams.DiyConditon);
            using (IDbContext db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_SearchAskResponseIndex", dbParameters);
            }
        }

        public override void SetQueryParams(SelectAskResponseBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// Returns a fixed value to the report base; here it is 1, where the allot detail provider
        /// returns 2.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
        /// <summary>
        /// The report name is the bill type as text, so one provider serves different reports
        /// depending on BillType; for example, a BillType of 5 yields "5".
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
        }
      
    }
}
