/*
 * Supplies a bill report by running the stored procedure Gp_QueryBillIndex_AdPriceIndexDraft with
 * filters taken from a SelectAdPriceDraftBillPageParam. The base ReportMemoryDataSource receives
 * the session connection string and the parameter object. Query hands off to
 * CredenceDraftIndexQuery, which turns each filter into a SQL parameter. SetQueryParams updates
 * the held parameter object field by field, so the next Query runs with the new filters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using JalviTec;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectAdPriceDraftBillDataProvider : ReportMemoryDataSource<SelectAdPriceDraftBillPageParam>
    {

        /// <summary>
        /// The connection string comes from the current session through ConnectionUtils, not from
        /// the page parameters.
        /// </summary>
        public SelectAdPriceDraftBillDataProvider(SelectAdPriceDraftBillPageParam queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }
        protected override DataTable Query()
        {
            return CredenceDraftIndexQuery();
        }

        private DataTable CredenceDraftIndexQuery() {
            var parameters = new SqlDbParameters();
        parameters.Add("@BeginDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            // A missing Sid is sent as 0, and the text filters below go through AsEmptyIfNull
            // instead of being passed raw.
            parameters.Add("@SId", queryParams.Sid ?? 0);
            parameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@PIds",queryParams.PIds.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // The operator is the logged-in employee from SessionManager, so it cannot be set
            // through the page parameters.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            // Both null and empty become an empty string here, using IsNullOrEmpty rather than
            // AsEmptyIfNull.
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty()?"":queryParams.DiyConditon);    //全表达式查询条件的特别处理 目前只用于网络单查询
            // The sort order is fixed in code and is not read from the page parameters.
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");    //修改分表后线上线下数据查询的问题
            // The context is disposed when the using block exits, after the procedure's DataTable
            // has been returned.
            using (var context = DbContextFactory.Create())
            {
                  return context.QueryDataTable("Gp_QueryBillIndex_AdPriceIndexDraft", parameters,commandType: CommandType.StoredProcedure);
            }
        }

         /// <summary>
         /// Copies only these fields into the existing parameters, PIds, Explain, Comment, Maker,
         /// Remarks and DiyConditon among them.
         /// </summary>
         public override void SetQueryParams(SelectAdPriceDraftBillPageParam queryParams)
         {
                this.queryParams.BillType = queryParams.BillType;
                this.queryParams.Sid = queryParams.Sid;
                // IsIni is kept on the held parameters even though CredenceDraftIndexQuery does
                // not send it to the procedure.
                this.queryParams.IsIni = queryParams.IsIni;
                this.queryParams.Did = queryParams.Did;
                this.queryParams.Eid = queryParams.Eid;
                this.queryParams.StartDate = queryParams.StartDate;
                this.queryParams.EndDate = queryParams.EndDate;
                this.queryParams.BillCode = queryParams.BillCode;
                this.queryParams.IfAudit = queryParams.IfAudit;
                this.queryParams.PIds = queryParams.PIds;
                this.queryParams.Explain = queryParams.Explain;
                this.queryParams.Comment = queryParams.Comment;
                this.queryParams.Maker = queryParams.Maker;
                this.queryParams.Remarks = queryParams.Remarks;
                this.queryParams.DiyConditon = queryParams.DiyConditon;
            }




        public override string reportName()
        {
            // The name follows the current BillType, so it changes once SetQueryParams copies in a
            // different bill type.
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            //1报损报溢2价格录入库存调整3账户调整
            return 1;
        }
    }
}
