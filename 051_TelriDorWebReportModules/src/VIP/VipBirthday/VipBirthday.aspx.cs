using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Controls;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.CoreModels;
using TelriDor.Web.CoreModules.Core.CoreStyles;
using TelriDor.Web.CoreModules.Core.Knowledges;
using TelriDor.Web.CoreModules.Core.ProbableValues;
using TelriDor.Web.CoreModules.Core.Stocks;
using TelriDor.Web.CoreModules.Core.Stocks.Common;
using TelriDor.Web.CoreModules.Core.Stocks.StockChangeAndSplitBill;
using TelriDor.Web.CoreModules.UI.BasePages;
using TelriDor.Web.CoreModules.UI.Commons;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages.EditPagesExtra;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.ReportModules.VIP.VipBirthday
{
    /// <summary>
    /// Birthday reminder report; its provider goes under a context key of its own, not
    /// "DataSource".
    /// </summary>
    public class VipBirthday : TelriDor.Web.Core.Pages.ReportBaseController<VipBirthdayPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["VipBirthdayDataSource"] = new VipBirthdayDataProvider(pageParams);
            // Dates are stored as DateTime values here, while the other reports store formatted
            // strings.
            Context["startdate"] = DateTime.Now;
            Context["enddate"] = DateTime.Now;
        }


        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo()
            {
                PageID = "LIMIT_NVIP_BIRTHDAY",
                PageTitle = "会员生日提醒"
            };
        }
    }
}
