/*
 * Page controller for the stock alarm draft bill screen. Initialize reads caption and ntype from
 * the page parameters and derives the visible section and the title from ntype. It then adds
 * invoice and version flags and three price type lists for the template.
 */
using System.Collections.Generic;
using System.Collections;


using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage.Core;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using Galbenia.Configuration;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{
    [NeedLogin]
    public class StockAlermAutoCaoGaoBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Indexing expects both "caption" and "ntype" entries; a null value makes ToString
            // throw NullReferenceException.
            Context["caption"] = ((IDictionary<string, object>)pageParams)["caption"].ToString();
            // showxs and showcg are always opposite. With ntype "2", showxs is true, showcg is
            // false and the title is the upper-limit one; any other value, such as "1", gives the
            // reverse and the lower-limit title.
            Context["showxs"] = ((IDictionary<string, object>)pageParams)["ntype"].ToString()=="2"?true:false;
            Context["showcg"] = ((IDictionary<string, object>)pageParams)["ntype"].ToString() == "2" ? false : true;
            Context["ntype"] = ((IDictionary<string, object>)pageParams)["ntype"].ToString();

            Context["isinvoice"] = UserConfigSetting.IsInvoice;
            Context["IsT9Version"] = TelriDor.Web.Core.VersionInfo.IsS9Version();
            Context["Title"] = ((IDictionary<string, object>)pageParams)["ntype"].ToString() == "2" ? "库存上限报警":"库存下限报警";
            var PriceNameSetUtils = Resolve<PriceNameSetUtils>();
            // The buy and sale lists are fetched with argument 2, and the stock price list with 1
            // and the goods cost price name.
            Context["PreBuyPriceString"] = PriceNameSetUtils.GetBuyPriceTypeList(2);
            Context["PreSalePriceString"] = PriceNameSetUtils.GetSalePriceTypeList(2);
            Context["PreOverflowPriceString"] = PriceNameSetUtils.GetStockPriceTypeList(1, PriceNameEnum.GoodsCostPrice);
        }
    }
}
