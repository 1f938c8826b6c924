/*
 * Backs the promotion page. The constructor resolves the bargain-price, discount, cut-off and
 * public app services. Initialize fills Context with the member card type table and with switches
 * taken from version info, user config and limit settings. GetUnitInfo is the only web method and
 * returns unit data for one product id. PromotionPageParams carries the id, copy flag and
 * promotion type that the page is opened with.
 */
using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill;
using TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill;
using TelriDor.Web.BillPublicService.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Sale.PromoRuleBill
{
    public class PromotionPage : BillBaseController<PromotionPageParams>
    {
        //调用应用层服务
        public IBargainPricePromoRuleBillAppService PromoRuleBillAppService { get; }

        public IDiscountPromoRuleBillAppService DiscountPromoRuleBillAppService { get; }

        public ICutOffPromoRuleBillAppService CutOffPromoRuleBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public PromotionPage()
        {
            // All four services are resolved once per page instance; in this class only
            // PublicAppService is called.
            PromoRuleBillAppService = Resolve<IBargainPricePromoRuleBillAppService>();
            DiscountPromoRuleBillAppService = Resolve<IDiscountPromoRuleBillAppService>();
            CutOffPromoRuleBillAppService = Resolve<ICutOffPromoRuleBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();

        }

        public override void Initialize()
        {
            base.Initialize();

            // Comes from the version check, not from UserConfigSetting as isShowSType does in
            // PromoRuleBill.
            Context["IfSType"] = TelriDor.Web.Core.VersionInfo.IsS9Version();

            Context["VipTypeDs"] = GetViptype();
            Context["canreturncheck"] = false;
            Context["DefaultVisible"] = false;

            Context["usedthirdpartypay"] = UserConfigSetting.UsedThirdPartyPay; //扫码付开关

            // Each of these four keys copies one LimitSetting value, so the view can read the
            // limits for stop-use, audit, print and export.
            Context["IsValid"] = LimitSetting.LIMIT_PRICE_PROMOTION_RULE_STOPUSED;
            Context["IsAudit"] = LimitSetting.LIMIT_PRICE_PROMOTION_RULE_AUDIT;
            Context["isPrint"] = LimitSetting.LIMIT_PRICE_PROMOTIONRULE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PRICE_RULE_EXPORT;
        }

        /// <summary>
        /// 获得会员卡类型信息
        /// </summary>
        /// <returns></returns>
        protected DataTable GetViptype()
        {
            // Same query as PromoRuleBill.GetViptype: card types not marked deleted, sorted by
            // TypeName, with columns aliased to name and id.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("SELECT TypeName as name,VipCardTypeID  as id FROM Bas_VipCardType WHERE deleted != 1 ORDER BY TypeName ", null, null, null, CommandType.Text);
            }
        }


        /// <summary>
        /// 获取相关的商品
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetUnitInfo(int pid)
        {
            // Passes BillType.PromoRuleBill together with pid, so the unit lookup is made for the
            // promotion rule bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.PromoRuleBill);
        }
    }

    [Serializable]
    public class PromotionPageParams : PageBaseParams
    {

        /// <summary>
        /// 促销单的ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 复制
        /// </summary>
        public bool IsCopy { get; set; }

        public int PromotionType { get; set; }

    }
}
