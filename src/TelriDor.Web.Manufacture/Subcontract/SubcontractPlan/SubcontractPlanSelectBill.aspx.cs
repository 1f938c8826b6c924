/*
 * Backs the subcontract plan bill selector page. Initialize sets a default date range from the
 * month-processing date to today and registers a data provider for draft bills. InitializeContext
 * passes dates, the bill type and two user config settings to the page. GetLoadUrl resolves the
 * load address for a chosen bill type, and SubcontractPlanSelectBillPageParams carries the
 * selector's parameters.
 */
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPlan
{
    /// <summary>
    /// 此为单据选择器模版页面
    /// 功能描述:供新建、修改、关单等调用
    /// </summary>
    public class SubcontractPlanSelectBill : SelectBillBaseController<SubcontractPlanSelectBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The search range defaults to the month-processing date through today, with today
            // formatted by FormatCN.
            string _startDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = _startDate;
            pageParams.EndDate = System.DateTime.Now.FormatCN();

            // The draft-bill provider is created only after the dates are assigned, so it is built
            // from pageParams already holding this range. It is stored under the
            // FillSelectDraftBillDs key.
            Context["FillSelectDraftBillDs"] = new SubcontractPlanSelectBillDataProvider(pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The bill type goes to the page as a string. The dates below are read again rather
            // than taken from pageParams.
            string _billType = pageParams.BillType.ToString();
            //开始日期
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            //结束日期
            item.AddContext("endDate", System.DateTime.Now.FormatCN(), false);
            //记录单据类型
            item.AddContext("billtype", _billType, false);
            //第三方代收代付参数
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);

            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);
        }

        /// <summary>
        /// Exposed as an ajax web method, it only forwards the bill type to
        /// SelectorUtilsService.GetLoadUrl.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    [System.Serializable]
    public class SubcontractPlanSelectBillPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// BillCode starts as an empty string, while the other string properties stay null until
        /// they are set.
        /// </summary>
        public string BillCode { get; set; } = "";

        public int BillType { get; set; }

        public int SID { get; set; }

        public string EID { get; set; }

        public string DID { get; set; }

        public string Maker { get; set; }

        public string DealBID { get; set; }

        public string DoneStatus { get; set; }

        public string PID { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Remark { get; set; }

        public string AbortStatus { get; set; }

        public string IfAudit { get; set; }

        public string DiyConditon { get; set; }
    }
}
