/*
 * Sets up the detail view of the disassembly statistics. The constructor resolves
 * IPublicAppService and loads the report grid's column visibility for the session operator.
 * Initialize then copies the start and end dates from pageParams into the context, resets
 * DetailType to 0 and builds the data provider. GetLoadUrl gives client script the load URL
 * information for a bill type.
 */
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillStatReortDetail
{
    public class BillStatReortDetail : ReportBaseController<BillStatReortDetailPageParam> {
        public override void Initialize() {
            base.Initialize();

            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            // DetailType is reset to 0 before the provider is built, so any value sent in
            // pageParams is replaced for the initial query.
            this.pageParams.DetailType = 0;
            this.Context["DataSource"] = new BillStatReortDetailDataProvider(this.pageParams);
        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo() {
                PageTitle = "生产拆装统计【明细表】"
            };
        }

        public IPublicAppService PublicAppService { get; }

        public BillStatReortDetail()
        {
            // Runs in the constructor, before Initialize, so DtColumns is already filled when the
            // page initializes; the visibility key is stockStatus and the operator is the session
            // EID.
            this.PublicAppService = this.Resolve<IPublicAppService>();
            this.DtColumns = this.PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
