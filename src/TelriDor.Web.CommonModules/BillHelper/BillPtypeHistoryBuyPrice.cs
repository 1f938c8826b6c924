/*
 * Backs a paged selector page that shows a product's purchase price history. Initialize runs the
 * base setup, then fills Context with currency data, grid switches, a cost-price mask and a
 * BillPtypeHistoryBuyPriceProvider built from pageParams for the page to use. The two web methods
 * are the same as on the quote and inquiry page: one resolves a bill's entry URL and the other
 * checks a floating unit's conversion, both through shared services.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 商品历史采购价
    /// 2014-8-14
    /// 根据商品查看历史采购单,系统弹出此商品的采购入库单，销售发票
    /// 鼠标移动到商品的采购价可查看历史价格，采购价有三种模式组成
    /// 1.历史（上一次采购价）
    /// 2.移动加权平均价
    /// 3.全月加权平均价
    /// </summary>
    public class BillPtypeHistoryBuyPrice : ParamsPagerController<BillPtypeHistoryBuyPriceParam>
    {
        public IPublicAppService PublicAppService { get; private set; }

        public BillPtypeHistoryBuyPrice()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();//外币币别
            Context["DataSource"] = new BillPtypeHistoryBuyPriceProvider(pageParams);
            // The Gridtype rule matches the quote page: 2 and 4 give discount columns, and 1 and 4
            // give tax columns.
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2
                || UserConfigSetting.Gridtype == 4);
            Context["HasTax"] = (UserConfigSetting.Gridtype == 1
                || UserConfigSetting.Gridtype == 4);
            // Buy prices show only when the user holds the cost-price permission; otherwise they
            // read as ****.
            Context["ReportSettings_BuyPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // There is no Flag switch here, unlike the quote page: the value is 3 when BtypeAll is
            // set and 2 otherwise.
            Context["btypelx"] = UserConfigSetting.BtypeAll ? 3 : 2;
        }

        /// <summary>
        /// 获取单据入口url并验证权限
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 库存体系判断，当选择的商品下的传入的单位为浮动单位时， 判断此浮动单位对应的换算率
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        [WebMethod]
        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            return PublicAppService.CheckPtypeUnit(pid, uid);
        }

    }
}
