/*
 * Runs the bill settlement analysis query for the report. The controller builds it with the page
 * parameters, and SetQueryParams copies the filters into queryParams. Query maps those filters,
 * plus some session values, to the Web_QueryCompleteTotalBill stored procedure and returns the
 * procedure's table.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApJsCx
{
    /// <summary>
    /// 单据结算分析
    /// </summary>
    [Serializable]
    public class ArApJsCxListDataProvider : MemoryDataProviderBase<ArApJsCxListPageParam>
    {
        public ArApJsCxListDataProvider(ArApJsCxListPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            // The account set id comes from UserInfoSetting, not from queryParams.Sid, so the Sid
            // copied in SetQueryParams does not reach the procedure.
            parameters.Add("@SId", UserInfoSetting.SID);
            // BId feeds both @GBTypeId and @Btype below, so the procedure receives the same unit
            // filter twice.
            parameters.Add("@GBTypeId", this.queryParams.BId.AsEmptyIfNull());
            parameters.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);//操作员（与帐套ID是两个概念）
            parameters.Add("@KTypeId", this.queryParams.Kid);//客户/供应商
            parameters.Add("@radCx", this.queryParams.Radcx.AsEmptyIfNull()); //查询
            parameters.Add("@radJs", this.queryParams.Radjs.AsEmptyIfNull());//结算            
            // Bill type and currency are always sent as 0, whatever BillTypeID or Cid hold in the
            // page parameters.
            parameters.Add("@BillTypeID", 0);
            parameters.Add("@OrderType", this.queryParams.OrderType);
            parameters.Add("@OrderField", this.queryParams.OrderField);
            parameters.Add("@CID", 0);
            parameters.Add("@Btype", this.queryParams.BId.AsEmptyIfNull());
            parameters.Add("@IncludeQc", 0);//排查期初

            // The context is disposed once the table is read, so each Query call creates and
            // disposes its own context.
            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryCompleteTotalBill", parameters, null, null, CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// Copies the query values from the argument into the provider's query parameters.
        /// </summary>
        public override void SetQueryParams(ArApJsCxListPageParam argument)
        {
            // The filters are copied field by field, so a filter added to ArApJsCxListPageParam
            // reaches Query only once it is assigned here.
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
            this.queryParams.OrderField = argument.OrderField;
            this.queryParams.OrderType = argument.OrderType;
            this.queryParams.Kid = argument.Kid;
            this.queryParams.Radcx = argument.Radcx;
            this.queryParams.Radjs = argument.Radjs;
            this.queryParams.BillCode = argument.BillCode;
        }
    }
}
