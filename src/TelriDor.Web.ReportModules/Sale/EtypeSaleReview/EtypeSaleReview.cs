/*
 * Sets up a login-gated employee sales review page. After base initialization it attaches a data
 * provider built on the page parameters, then seeds the view's date range from the user config
 * values.
 */
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.EtypeSaleReview
{
   [NeedLogin]
    public class EtypeSaleReview : ReportBaseController<EtypeSaleReviewPagaParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["DataSource"] = new EtypeSaleReviewDataProvider(pageParams);
            BindData();
          
        }
      private void BindData()
      {
          // These dates go only into the view context, and pageParams is left unchanged here.
          base.Context["startdate"] = UserConfigSetting.MothFirstDay;
          base.Context["enddate"] = UserConfigSetting.NowDate;
      }
       
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_EMPLOYEE_SALE_REVIEW",
                PageTitle = "职员销售考评"
            };

        }
    }
}
