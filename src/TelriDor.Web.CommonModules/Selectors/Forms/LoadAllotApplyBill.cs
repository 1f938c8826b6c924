/*
 * Sets up a page for loading allot apply bills: Initialize replaces the page's start and end dates
 * with the month-processing date and today, copies the same values into Context, and hands the
 * updated parameters to the list data source. It also binds the audit status list picked by IsIni,
 * and GetLoadUrl passes a bill type to SelectorUtilsService to get the URL for loading that bill.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class LoadAllotApplyBill : SelectBillBaseController<LoadAllotApplyBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //设置缺省时间

            pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            // These dates are written to pageParams before the provider below is built from it, so
            // the provider gets this default range rather than the dates the page came in with.
            pageParams.EndDate = UserConfigSetting.NowDate;
            Context["StartDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["EndDate"] = UserConfigSetting.NowDate;
            Context["AllotApplyBillDataSource"] = new LoadAllotApplyBillDataSourceProvider(pageParams);

            Context["auditlist"] = auditBindList();
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private IHashObjectList auditBindList()
        {
            // An IsIni value of 1 gives the audit status list for opening bills; any other value
            // gives the normal list.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(pageParams.IsIni == 1);
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IfSType", UserConfigSetting.IfSType,false);
        }
    }

   
}
