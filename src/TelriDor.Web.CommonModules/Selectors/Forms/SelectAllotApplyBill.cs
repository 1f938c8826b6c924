/*
 * Sets up the allot-apply bill picker. Initialize fixes the bill type and a date range from the
 * month-processing date to the user's current date on the page parameters, then builds header and
 * detail data providers from those parameters and publishes settings to the page context.
 * GetLoadUrl returns the shared selector service's result for a given bill type.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectAllotApplyBill : SelectBillBaseController<SelectAllotApplyBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The bill type is fixed to AllotApply and replaces whatever the caller passed.
            base.pageParams.BillType = BillType.ALLOT_APPLY_VCHTYPE;
            // The range is written to pageParams first, so the providers built below receive
            // parameters that already hold it.
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = UserConfigSetting.NowDate;

            Context["StartDate"] = StypeMonthProcSetting.MonthProcDate;  //起始日期
            Context["EndDate"] = UserConfigSetting.NowDate;//结束日期
            Context["IfSType"] = UserConfigSetting.IfSType;//判断SID是否可见状态

            // Both providers are given the same pageParams object.
            Context["AllotApplyBillDataSource"] = new SelectAllotApplyBillDataProvider(this.pageParams); //总表数据
            Context["AllotApplyBillDetailDataSource"] = new SelectAllotApplyBillDetailDataProvider(this.pageParams);//分表数据
            // This is set to false here, but InitializeContext adds IsVisibleSID from the IfSType
            // setting.
            Context["IsVisibleSID"] = false;
            Context["BillType"] = base.pageParams.BillType;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The billtype argument is passed on unchanged and is not checked against the page's
            // own bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IsVisibleSID", UserConfigSetting.IfSType);
        }
    }
}
