/*
 * Report page controller for VIP birthday reminders. After the base setup, Initialize puts a
 * VipBirthdayDataProvider built from pageParams into Context, along with start and end dates that
 * are both set to the current moment. GetPageInfo supplies the page ID and title.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Stocks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.ReportModules.VIP.VipBirthday
{
    public class VipBirthday : TelriDor.Web.Core.Pages.ReportBaseController<VipBirthdayPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["VipBirthdayDataSource"] = new VipBirthdayDataProvider(pageParams);
            // These are full DateTime values that include the time of day, not formatted date
            // strings.
            Context["startdate"] = DateTime.Now;
            Context["enddate"] = DateTime.Now;
        }


        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            // The PageID is the key for this page; the title is shown as the report heading.
            return new TelriDor.Web.Core.Pages.ReportPageInfo()
            {
                PageID = "LIMIT_NVIP_BIRTHDAY",
                PageTitle = "会员生日提醒"
            };
        }
    }
}
