/*
 * Sets up a selector for sales-side bills. It passes pageParams to its data provider and exposes
 * GetLoadUrl for opening a chosen bill.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectBuyOrSaleBill : ParamsPagerController<SelectBuyOrSaleBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The share-fee column is visible only when Flag equals 2.
            this.Context["ShareFeeVisiblity"] = this.pageParams.Flag == 2;
            // The bill-type filter is a list of value=label pairs. When combination products are
            // enabled, option 3 for combination-product sales is added.
            this.Context["BillTypeSelectList"] = UserConfigSetting.CombinAtionProduct ? "0=全部,1=销售出库单,2=零售单,3=组合品销售出库单" : "0=全部,1=销售出库单,2=零售单";
            this.Context["SelectBuyOrSaleDataSource"] = new SelectBuyOrSaleBillDataProvider(this.pageParams);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);


        }



    }
}
