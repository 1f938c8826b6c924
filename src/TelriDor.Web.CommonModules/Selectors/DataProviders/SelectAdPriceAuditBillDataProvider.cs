/*
 * Serves the bill selector by querying GP_QueryBillIndex_AdPriceIndexAudit, but only for bill
 * types in a fixed list; any other type yields an empty table. AdPriceIndexQuery turns the held
 * queryParams into procedure parameters and replaces null strings with empty ones. SetQueryParams
 * copies new values field by field into the held object. reportName, GetReportType and GetType
 * give the base report source the bill type as text, the fixed kind "bill" and the fixed value 1.
 */
using Galbenia.Web;
using System;
using System.Data;
using System.Data.SqlClient;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 通用选择器-广告价申请单:申请单选择器数据提供器
    /// </summary>
    [Serializable]
    public class SelectAdPriceAuditBillDataProvider : ReportMemoryDataSource<SelectAdPriceAuditBillPageParam>
    {
        public SelectAdPriceAuditBillDataProvider(SelectAdPriceAuditBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        /// <summary>
        /// 获取查询数据源
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {

            // Starts as an empty DataTable with no columns, and that is what callers get for any
            // bill type outside billTypes.
            DataTable dt = new DataTable();
            // The list holds a single type, 57. Adding a type here sends it through the same audit
            // query.
            var billTypes = new List<int>() { 57 };
            if (billTypes.Contains(queryParams.BillType))
            {
                dt = AdPriceIndexQuery();
            }

            return dt;
        }

        /// <summary>
        /// 广告价格请审核单索引查询
        /// </summary>
        /// <returns></returns>
        private DataTable AdPriceIndexQuery()
        {
            var parms = new SqlDbParameters();
            parms.Add("@billType", queryParams.BillType);//获取单据类型
            parms.Add("@startDate", queryParams.StartDate);
            parms.Add("@endDate", queryParams.EndDate);
            // Sid is nullable here, and a missing Sid is sent as 0.
            parms.Add("@sid", queryParams.Sid ?? 0);
            parms.Add("@pids", queryParams.pids.AsEmptyIfNull());
            parms.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            // The operator always comes from the session, not from queryParams.
            parms.Add("@operatorID", SessionManager.EID);
            parms.Add("@billCode", queryParams.BillCode.AsEmptyIfNull());
            parms.Add("@ifRedWord", queryParams.IfRedword);
            parms.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parms.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parms.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parms.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parms.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            // A null or empty DiyConditon is sent as "", and any other value is sent unchanged.
            parms.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            using (var dbContext = DbContextFactory.Create())
            {
                // The full result is returned, with no row window applied here.
                return dbContext.QueryDataTable("GP_QueryBillIndex_AdPriceIndexAudit", parms, null, null, CommandType.StoredProcedure);

            }
        }

        /// <summary>
        /// Only the listed fields are refreshed, pids, DID, Explain, Comment, Maker, Remarks and
        /// DiyConditon among them.
        /// </summary>
        public override void SetQueryParams(SelectAdPriceAuditBillPageParam queryParams)
        {

            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.KInid = queryParams.KInid;
            this.queryParams.KOutid = queryParams.KOutid;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.IfRedword = queryParams.IfRedword;
            this.queryParams.pids = queryParams.pids;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.DiyConditon = queryParams.DiyConditon;


        }

        /// <summary>
        /// Returns the bill type number as text, so 57 becomes "57".
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
        }
        /// <summary>
        /// A constant kind for the base report source, the same for every bill type.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// Returns the constant 1 to the base report source whatever the bill type.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
