/*
 * Sets up the supplier purchased-goods sales analysis report page. On initialization it copies the
 * report dates, the user's display settings and the query, print and export permissions into the
 * page context, and it adds a BuySaleDataProvider built from the page parameters as the data
 * source. The other members give the fixed page id and title used for logging and configuration,
 * and pass bill-type load-URL lookups to the selector utilities.
 */
using TelriDor.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.ReportModules.Buy.BuySale
{
    public class BuySale : ReportBaseController<BuySalePageParams>
    {
        #region 由Controller中注入实例

        public IPublicAppService PublicAppService;
        public BuySale()
        {

            PublicAppService = Resolve<IPublicAppService>();
        }

        #endregion

        #region 页面初始化
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;

            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["useserviceproduct"] = UserConfigSetting.UseServiceProduct;
            // Grid type 4 sets both this discount flag and the tax flag below; 2 sets only
            // discount, 1 sets only tax, and any other value sets neither.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["SearchButton"] = LimitSetting.LIMIT_BUY_BTYPEANALYZESSALE_QUREY;
            Context["PrintButton"] = LimitSetting.LIMIT_BUY_BTYPEANALYZESSALE_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_BTYPEANALYZESSALE_EXPORT;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["startdate"] = UserConfigSetting.MothFirstDay;  //手机端的dateInputer只能直接返回值，报表中要获取设置里的值
            Context["enddate"] = UserConfigSetting.NowDate;

            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["ReportSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // The data provider is built from the same page parameters the dates were read from.
            Context["saleStatSource"] = new BuySaleDataProvider(pageParams);


            // Cost and sale prices are masked with asterisks unless the user holds the matching
            // view permission; gross profit is shown only when both permissions are held.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            Context["ReportSettings_GrossFit"] = (LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE) ? "" : "****";
        }
        #endregion

        #region 方法

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Passes the bill type straight to the selector utilities and returns the load URL
            // they build.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion


        #region 页面公共方法
        /// <summary>
        /// 获取页面信息，主要是页面标题，用于日志记录
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_BUY_BTYPEANALYZESSALE", PageTitle = "供货商采购商品销售分析" };
        }
        //必须实现
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pid = base.InitConfigId(entity);
            pid = "LIMIT_BUY_BTYPEANALYZESSALE";
            // Returns the fixed page id with _0 appended, LIMIT_BUY_BTYPEANALYZESSALE_0, whatever
            // the entity holds.
            return $"{pid}_0";
        }

        /// <summary>
        ///  偏好设置相关
        /// </summary>
        /// <param name="pageConfigID"></param>
        /// <returns></returns>
        public override System.Collections.Generic.IDictionary<string, string> GetPageConfigID(System.Collections.Generic.List<string> pageConfigID)
        {
            return base.GetPageConfigID(pageConfigID);
        }
        #endregion
    }
}
