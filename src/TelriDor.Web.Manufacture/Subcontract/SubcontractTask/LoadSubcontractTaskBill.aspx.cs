/*
 * Page controller for querying subcontract task bills. On initialization it sets the date range to
 * run from the month-process date to today. It then stores a data provider built over these page
 * parameters in the context under "DataSource". It also sends the same default dates and the
 * IfSType user setting to the client as context values.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    /// <summary>
    /// 工单查询
    /// </summary>
    public partial class LoadSubcontractTaskBill : SelectBillBaseController<LoadSubcontractTaskBilPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            var startDate = StypeMonthProcSetting.MonthProcDate;

            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            // Built after the dates are assigned, so the provider receives parameters that already
            // hold the default range.
            Context["DataSource"] = new LoadSubcontractTaskBillDataProvider(pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);

            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
        }

        /// <summary>
        /// Returns the load URL for the given bill type, delegated entirely to
        /// SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
