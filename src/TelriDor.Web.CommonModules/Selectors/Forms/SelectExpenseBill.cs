/*
 * Opens a selector listing expense bills and a second grid for their details. The detail source
 * starts with empty parameters and returns an empty table until SetQueryParams supplies bill ids.
 * It then loads rows through Web_LoadExpenseBillDetail for the session's connection and operator.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectExpenseBill : SelectBillBaseController<SelectExpenseBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
           
           // The window is set before SelectExpenseBillDataProvider is built, so the provider
           // receives it.
           pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
           pageParams.EndDate = DateTime.Now.FormatCN();
           Context["SelectExpenseDataSource"] = new SelectExpenseBillDataProvider(pageParams);
           // The parameters start empty, so the first query returns no rows.
           Context["dataSourceExpense"] = new DetailsDataSourceProvider(new SelectBillDetailsQueryParam());

        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("StypeVisible", UserConfigSetting.IfSType);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);
        }

        /// <summary>
        /// 获取加载url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    [Serializable]
    public class DetailsDataSourceProvider : ReportMemoryDataSource<SelectBillDetailsQueryParam>
    {
        public DetailsDataSourceProvider(SelectBillDetailsQueryParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            using (var helper = CreateDbHelper(ConnectionString, true))
            {
                // Empty ids return a table with no columns before any parameter is added.
                if (string.IsNullOrEmpty(queryParams.BillNumberIDs))
                {
                    return new DataTable();
                }
                helper.AddParameter("@BillNumberIDs", queryParams.BillNumberIDs);
                helper.AddParameter("@BillTypes", queryParams.BillTypes);
                helper.AddParameter("@OperatorID", SessionManager.EID);
                helper.AddParameter("@Aids", queryParams.Aids);
                // A null Remarks is passed as "".
                helper.AddParameter("@remarks", queryParams.Remarks.AsEmptyIfNull());
                return helper.ExecuteProcedure("Web_LoadExpenseBillDetail");
            }
        }

        public override void SetQueryParams(SelectBillDetailsQueryParam queryParams)
        {
            // Only ids and types are copied; Remarks and Aids keep whatever this.queryParams
            // already held.
            this.queryParams.BillNumberIDs = queryParams.BillNumberIDs;
            this.queryParams.BillTypes = queryParams.BillTypes;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 2;
        }

        public override string reportName()
        {
            return "36,158";
        }
    }

    [Serializable]
    public class SelectBillDetailsQueryParam
    {
        public string BillNumberIDs { get; set; }
        public string BillTypes { get; set; }
        public string Remarks { get; set; }

        public string Aids { get; set; } =  "";
    }
}
