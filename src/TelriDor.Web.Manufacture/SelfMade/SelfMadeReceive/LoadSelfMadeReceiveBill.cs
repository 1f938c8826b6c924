/*
 * Serves the page for choosing cost-processing receipt bills to load. Initialize sets a default
 * date range and the SelfMade_KZH sale type on the page parameters, then hands those parameters to
 * a LoadSelfMadeReceiveDataSource. InitializeContext sends the same dates and the bill type to the
 * client, and GetLoadUrl returns the load URL for a bill type.
 */
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// 成本加工收货-选择单据页面
    /// </summary>
    public class LoadSelfMadeReceiveBill : SelectBillBaseController<LoadSelfMadeReceiveBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //提供BillManager、CommonManager默认参数
            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.EndDate = Convert.ToDateTime(DateTime.Now).FormatCN();
            pageParams.SID = (int)Models.SaleType.SelfMade_KZH;//销售类型
            Context["DataSource"] = new LoadSelfMadeReceiveDataSource(pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // These repeat the date defaults from Initialize, working them out again rather than
            // reading them from pageParams.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", Convert.ToDateTime(DateTime.Now).FormatCN(), false);
            item.AddContext("billtype", pageParams.BillType, false);
        }


        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
