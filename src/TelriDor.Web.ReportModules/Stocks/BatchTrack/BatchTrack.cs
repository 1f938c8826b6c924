/*
 * Sets up the goods batch-tracking report page. Initialize fills the view context with a default
 * date range, a data provider built from the page parameters, the bill-type list, three user
 * display settings and the export and print permission flags. GetLoadUrl answers client calls for
 * a bill type's load URL information, and GetPageInfo supplies the page ID and title.
 */
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.BatchTrack
{
    public class BatchTrack : ReportBaseController<BatchTrackPageParam>
    {
        public override void Initialize()
        {
            // base.Initialize runs before pageParams is handed to the data provider below.
            base.Initialize();
            // Puts the default range, from the month's first day to now, into the context only;
            // pageParams keeps whatever dates it already had.
            this.BindData();
            this.Context["DataSource"] = new BatchTrackDataProvider(pageParams);
            this.Context["billtypes"] = TelriDor.Web.BaseModules.Utils.ApplicationUtil.GetBillTypeList();
            this.Context["isShowGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            this.Context["producedate"] = UserConfigSetting.IfUseProduceDate;
            this.Context["ValidDate"] = UserConfigSetting.IfUseValidDate;
            this.Context["isExport"] = LimitSetting.LIMIT_GOODSNUMBER_TRACK_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_GOODSNUMBER_TRACK_PRINT;
        }

        private void BindData()
        {
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
        }

        /// <summary>
        /// Callable from client script; the bill type is passed straight to SelectorUtilsService,
        /// which builds the result.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            // PageID shares its prefix with the LimitSetting export and print flags read in
            // Initialize.
            return new ReportPageInfo()
            {
                PageID = "LIMIT_GOODSNUMBER_TRACK",
                PageTitle = "商品批次跟踪"
            };
        }
    }
}
