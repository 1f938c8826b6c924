/*
 * Builds the purchase-request list report. Query copies every filter in queryParams, plus the
 * signed-in user's EID, into named parameters and runs the WEB_BuyRequest_List stored procedure,
 * returning its rows as a DataTable. SetQueryParams swaps in a new filter set between runs.
 * AddSummaryItems names the quantity and tax-total columns to be summed before deferring to the
 * base class. Data access goes through a context from the IoC container, which is disposed as soon
 * as the call returns.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.RequestList
{
    [Serializable]
    public class RequestListQueryDataProvider : ReportMemoryDataSource<RequestListQueryPara>
    {

        /// <summary>
        /// Passes the session connection string, the initial filters and true to the base; the
        /// detail provider passes false here.
        /// </summary>
        public RequestListQueryDataProvider(RequestListQueryPara queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var para = new SqlDbParameters();
            para.Add("@datBeginDate", this.queryParams.StartDate);
            para.Add("@datEndDate", this.queryParams.EndDate);
            para.Add("@strBillCode", this.queryParams.BillCode);
            para.Add("@strPCTypeID", this.queryParams.PCTypeID);
            para.Add("@strPTypeID", this.queryParams.PTypeID);
            para.Add("@strBrandID", this.queryParams.BrandID);
            para.Add("@strETypeID", this.queryParams.ETypeID);
            para.Add("@strDTypeID", this.queryParams.DTypeID);
            para.Add("@strExplain", this.queryParams.Explain);
            para.Add("@strComment", this.queryParams.Comment);
            para.Add("@strRemarks", this.queryParams.Remarks);
            para.Add("@strIfAudit", this.queryParams.IfAudit);
            para.Add("@strIsBuy", this.queryParams.IsBuy);
            para.Add("@strIsOrder", this.queryParams.IsOrder);
            para.Add("@strIsAsk", this.queryParams.IsAsk);
            // The operator ID comes from SessionManager.EID rather than from queryParams, so
            // callers cannot choose it.
            para.Add("@strOPID", SessionManager.EID);
            // Sort order is always sent empty here, whereas the detail provider forwards its
            // caller's OrderBy.
            para.Add("@strOrder", string.Empty);
            // This empty table is only a placeholder; it is replaced by the procedure result
            // inside the using block.
            DataTable data = new DataTable();
            // The context is resolved through IocInstance and disposed when the block ends, after
            // the result table has been read.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                data = conn.QueryDataTable("WEB_BuyRequest_List", para, null, null, CommandType.StoredProcedure, true);
            }
            return data;
        }

        public override void SetQueryParams(RequestListQueryPara argument)
        {
            // A null argument is ignored, so the previous filters stay in force for the next
            // Query.
            if (argument == null)
                return;
            this.queryParams = argument;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names are summed in pairs, a quantity and a tax total for each stage:
            // requested, ordered, reached, returned and unreached.
            items.Add("requestqty");
            items.Add("requesttaxtotal");
            items.Add("orderqty");
            items.Add("ordertaxtotal");
            items.Add("reachqty");
            items.Add("reachtaxtotal");
            items.Add("backqty");
            items.Add("backtaxtotal");
            items.Add("unreachqty");
            items.Add("unreachtaxtotal");
            // The final argument passes the user setting UserConfigSetting.IsUseDefineTextSum
            // through to the base summary logic.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "请购单查询";
        }
    }
}
