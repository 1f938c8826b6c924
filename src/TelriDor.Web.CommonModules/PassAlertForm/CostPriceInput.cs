/*
 * Fills the context for the cost-price input page: the page parameters' CostPriceTable and
 * GotCostPriceTable become its two data sources. Five user-config switches are copied in beside
 * them, for produce date, valid date, free items, goods number and cargo space, so the page can
 * read all of them from one place.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System;
using System.Collections;

namespace TelriDor.Web.CommonModules.PassAlertForm
{
    public class CostPriceInput : ParamsPagerController<CostPriceInputPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CostPriceInputDataSource"] = this.pageParams.CostPriceTable ?? (IList)null;
            Context["GotCostPrice"] = this.pageParams.GotCostPriceTable ?? (IList)null;
            Context["ProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["ValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["ItemID"] = UserConfigSetting.IsFreeItem;
            Context["GoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["CargoID"] = UserConfigSetting.mngcargospace; //是否启用货位
        }
    }

    [Serializable]
    public class CostPriceInputPageParam : PageBaseParams
    {
        public IList CostPriceTable { get; set; }

        public IList GotCostPriceTable { get; set; }
    }
}
