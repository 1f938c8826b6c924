/*
 * Prepares the stock replenishment settings page by putting the IfSType user setting and the list
 * of buy price types into Context for the view.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.Config;
using System.Web;

namespace TelriDor.Web.ReportModules.Buy.StockPtypeBuy
{
    public class StockPtypeBuyConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["BillSettings_IfSType"] = UserConfigSetting.IfSType;
            GetSetPreBuyPrice();
        }

        #region 预设采购价
        /// <summary>
        /// 获取预设采购价下拉列表
        /// </summary>
        private void GetSetPreBuyPrice()
        {
            var priceNameSetUtils = Resolve<PriceNameSetUtils>();
            Context["PreBuyPriceString"] = priceNameSetUtils.GetBuyPriceTypeList();
        }
        #endregion
    }
}
