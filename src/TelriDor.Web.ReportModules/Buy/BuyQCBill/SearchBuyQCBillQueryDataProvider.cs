/*
 * Report data source for the purchase quality-check bill query. It keeps a
 * SearchBuyQCBillPageParam, normalises its dates whenever new parameters arrive, and maps its
 * filters onto the Web_SearchBuyQcBill stored procedure, which returns the rows as a DataTable. It
 * also supplies the summed quantity columns and the report name to the base report class.
 */
using System;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    [Serializable]
    public class SearchBuyQCBillQueryDataProvider : ReportMemoryDataSource<SearchBuyQCBillPageParam>
    {
        /// <summary>
        /// The connection string comes from the session, and IsSkipFirstSearch is read from
        /// queryParams here, so the parameters must not be null.
        /// </summary>
        public SearchBuyQCBillQueryDataProvider(SearchBuyQCBillPageParam queryParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch) { }

        protected override DataTable Query()
        {
            // Optional text filters are sent as empty strings when IsNullOrEmpty reports them
            // empty. BillType, SID, OrderState and AuditState are passed as given, and the
            // operator is always the session's EID.
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);//操作员ID
            parameters.Add("@BillType", this.queryParams.BillType);//单据类型
            parameters.Add("@BillDateEnd", this.queryParams.EndDate.IsNullOrEmpty() ? "" : this.queryParams.EndDate);//单据日期结束
            parameters.Add("@BillDateStart", this.queryParams.StartDate.IsNullOrEmpty() ? "" : this.queryParams.StartDate);//单据日期开始
            parameters.Add("@BIDs", this.queryParams.BIDs.IsNullOrEmpty() ? "" : this.queryParams.BIDs);//部门
            parameters.Add("@EIDs", this.queryParams.EIDs.IsNullOrEmpty() ? "" : this.queryParams.EIDs);//员工
            parameters.Add("@DIDs", this.queryParams.DIDs.IsNullOrEmpty() ? "" : this.queryParams.DIDs);//往来单位
            parameters.Add("@PIDs", this.queryParams.PIDs.IsNullOrEmpty() ? "" : this.queryParams.PIDs);//商品编码
            parameters.Add("@BrandIDs", this.queryParams.BrandIDs.IsNullOrEmpty() ? "" : this.queryParams.BrandIDs);//品牌
            parameters.Add("@PTypeIDs", this.queryParams.PTypeIDs.IsNullOrEmpty() ? "" : this.queryParams.PTypeIDs);//商品分类
            parameters.Add("@BillCode", this.queryParams.BillCode.IsNullOrEmpty() ? "" : this.queryParams.BillCode);//单据单号
            parameters.Add("@OrderBillCode", this.queryParams.OrderBillCode.IsNullOrEmpty() ? "" : this.queryParams.OrderBillCode);//订单单号
            parameters.Add("@PQSendBillCode", this.queryParams.PQSendBillCode.IsNullOrEmpty() ? "" : this.queryParams.PQSendBillCode);// 送检单号
            parameters.Add("@StockTypeIds", this.queryParams.StockTypeIds.IsNullOrEmpty() ? "" : this.queryParams.StockTypeIds);//仓库
            parameters.Add("@SIDs", this.queryParams.SID);//部门系列
            parameters.Add("@OrderState", this.queryParams.OrderState);//订单状态
            parameters.Add("@Comment", this.queryParams.Comment.IsNullOrEmpty() ? "" : this.queryParams.Comment);// 备注
            parameters.Add("@Explain", this.queryParams.Explain.IsNullOrEmpty() ? "" : this.queryParams.Explain);//单据摘要
            parameters.Add("@AuditState", this.queryParams.AuditState);//审核状态
            parameters.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);//自定义单据查询条件
            // The connection is disposed right after QueryDataTable returns the DataTable.
            using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return CustomDapperExtensions.QueryDataTable(con, "Web_SearchBuyQcBill", parameters, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 查询参数赋值
        /// </summary>
        public override void SetQueryParams(SearchBuyQCBillPageParam argument)
        {
            // A null argument keeps the earlier queryParams.
            if (argument == null) return;
            // The argument object itself is kept, so the date rewriting below changes the caller's
            // object too.
            this.queryParams = argument;

            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                // Parsable text is reduced to yyyy-MM-dd, which drops any time part; unparsable
                // text throws FormatException from Convert.ToDateTime.
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// 添加合计列
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These result columns are summed before the base overload is called with the user's
            // IsUseDefineTextSum setting.
            items.Add("totalqty");
            items.Add("pqreachqty");
            items.Add("qualifiedqty");
            items.Add("qualifiedfloatqty");
            items.Add("failqty");
            items.Add("failfloatqty");
            base.AddSummaryItems(items, true, false, Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "采购质检单查询";
        }
    }
}
