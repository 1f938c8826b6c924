/*
 * Backs a detail report page. Initialize fills the view context with default dates, a data
 * provider over the page parameters, permission flags from LimitSetting and a currency list. A web
 * method lets the page resolve a load URL for a bill type.
 */
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Common;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApPayRecDetails
{
    public class ArApPayRecDetails : ReportBaseController<ArApPayRecDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["ArApCxListDataSource"] = new ArApPayRecDetailsDataProvider(pageParams);
            Context["isPrint"] = LimitSetting.LIMIT_ARAPCOMMISSION_DETAILT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_ARAPCOMMISSION_DETAILT_EXPORT;
            Context["SEARCH"] = LimitSetting.LIMIT_ARAPCOMMISSION_DETAILT_SEARCH;
            Context["accurrency"] = GetAC_CURRENCY();
            // The label is one of two fixed strings, chosen by
            // UserConfigSetting.UsedThirdPartyPay.
            Context["brains"] = UserConfigSetting.UsedThirdPartyPay?"结算":"往来";
        }
        /// <summary>
        /// Reads every row of Ac_Currency with its cid, name and rate, then inserts an extra entry
        /// with cid 0 at index 0 so it is listed first. That entry has no rate key.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY() 
        {
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var data = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                data.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "综合本位币" } });
                return data;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo 
            {
                PageID="LIMIT_ARAPCOMMISSION_DETAILT_SEARCH",
                PageTitle = "收款结算明细表查询" 
            };
        }

        /// <summary>
        /// Exposed to the page script; passes the bill type straight to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
