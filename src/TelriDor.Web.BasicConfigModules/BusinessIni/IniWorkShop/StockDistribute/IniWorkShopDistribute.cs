/*
 * Sets up the stock-distribution page by putting a distribution data provider and two report
 * settings into Context after base initialisation.
 */
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.StockDistribute
{
    public class IniWorkShopDistribute : ParamsPagerController<IniWorkShopDestributePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IniWorkShopDistributeDataSource"] = new IniWorkShopDestributeProvider(pageParams);
            // Example: with LIMIT_CHECKCOSTPRICE false the client gets the mask "****"; with it
            // true, an empty string.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";//客户端查询单价权限
            Context["ReportSettings_DoubleUnit"] = UserConfigSetting.DoubleUnit;//辅助单位

        }
    }
}
