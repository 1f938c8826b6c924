/*
 * Backs a bill-history page. Initialize stores a BillHistoryDataProvider built from the page
 * parameters in the page context, runs the base initialization, and then adds flags for the tax
 * and discount columns, the account currencies, the foreign-currency switch and a sale-price mask.
 * Two web methods pass their arguments straight to SelectorUtilsService and to the
 * PublicAppService resolved in the constructor, and return those results unchanged.
 */
using Galbenia.Web.Ajax;
using System.Web;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class HistoryBill : ParamsPagerController<HistoryBillPageParam>
    {
        /// <summary>
        ///  单据业务操作对象
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public HistoryBill()
        {
            // Resolved once per controller instance and reused by Initialize and CheckPtypeUnit.
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            // The provider is handed this controller's pageParams object, so it queries with
            // whatever values that object holds.
            this.Context["SaleBillHis"] = new BillHistoryDataProvider(this.pageParams);

            base.Initialize();
            // Gridtype 1 or 4 turns on tax columns and 2 or 4 turns on discount columns, so 4
            // shows both and 3 shows neither.
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            this.Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;

            this.Context["Currencies"] = PublicAppService.GetAccountCurrency();
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            // Users without the sale-price permission get the mask string "****" for sale prices;
            // users with it get an empty string.
            this.Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
        }

        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns the load address for a bill type as SelectorUtilsService builds it, with no
            // checks here.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            // The product id and unit id go to the service unchanged, and its hash object result
            // is returned as is.
            return PublicAppService.CheckPtypeUnit(pid, uid);
        }

    }

}
