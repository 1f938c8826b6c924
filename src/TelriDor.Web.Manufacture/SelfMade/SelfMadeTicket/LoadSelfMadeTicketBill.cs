/*
 * Backs a bill-selection page for one bill type. Initialize sets the page parameters' date range
 * to run from the month-processing date to today. It then builds a data provider on those same
 * parameters and stores it in Context under "DataSource". InitializeContext sends matching
 * defaults, the bill type and a user setting to the client. GetLoadUrl hands a bill type on to
 * SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    /// <summary>
    /// 自制成品入库管理单 LoadBill
    /// </summary>
    public class LoadSelfMadeTicketBill : SelectBillBaseController<LoadSelfMadeTicketBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            // The provider is created only after the dates are assigned, so it starts from
            // parameters that already hold the default range.
            base.Context["DataSource"] = new LoadSelfMadeTicketBillDataProvider(base.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // BillType is an int, so the client receives its decimal text, for example 802 becomes
            // "802".
            string billtype = base.pageParams.BillType.ToString();

            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billtype);
            item.AddContext("IfSType", UserConfigSetting.IfSType);

        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            BillLoadUrl header = SelectorUtilsService.GetLoadUrl(billtype);

            return header;
        }
    }
}
