/*
 * Prepares a report page by copying the page parameters into Context, fixing column visibility
 * flags and creating the data provider that serves the grid rows. InputType decides the title, the
 * print and export rights, the config id and one page config remap: "G" takes one branch, and
 * every other value, null included, takes the other. The constructor runs before Initialize. It
 * resolves the app service and loads the grid column rights into DtColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.ReportModules.Buy.BuyCount.Detail
{
    public class StatTypeBuyDetailBase : ReportBaseController<StatTypeBuyDetailBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Bill type and input type travel together as one hash object under the single "obj"
            // context key.
            IHashObject obj = new HashObject();
            obj["billType"] = pageParams.Billtype;
            obj["inputType"] = pageParams.InputType;

            Context["startDate"] = pageParams.StartDate;
            Context["endDate"] = pageParams.EndDate;
            // Only exactly 1 turns on the flag; 0, 2 or any other value gives false.
            Context["isdraft"] = pageParams.IsDraft == 1 ? true : false;
            Context["ispass"] = pageParams.IsPass == 1 ? true : false;
            Context["obj"] = obj;

            // These visibility flags are constant for every request; only unitVisible below
            // depends on the parameters.
            Context["sum_qtyVisible"] = true;
            Context["priceVisible"] = true;
            Context["sum_totalVisible"] = true;
            Context["sum_taxtotalVisible"] = true;
            Context["taxgeVisible"] = true;
            Context["saleTotalVisible"] = true;
            Context["discountgeVisible"] = true;
            Context["discountVisible"] = true;
            Context["taxVisible"] = true;
            Context["advantagetotalVisible"] = false;
            Context["pricetotalVisible"] = false;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["ptVisible"] = false;
            // The comparison is exact and case-sensitive, so "g" hides the unit column.
            Context["unitVisible"] = (pageParams.InputType == "G") ? true : false;

            // The provider receives the same pageParams instance that the context values above
            // were read from.
            Context["BuyDetailSource"] = new StatTypeBuyDetailBaseDataProvider(pageParams);

            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // GetPageInfo builds the same title with the same test, so the two must change
            // together.
            Context["title"] = string.Format("{0}采购统计明细表", (pageParams.InputType == "G") ? "商品" : "供货商");
            // Any InputType other than "G", including null or "J", takes the LIMIT_SUPPLY_*
            // rights.
            if (pageParams.InputType == "G")
            {
                Context["isPrint"] = LimitSetting.LIMIT_GOODS_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_GOODS_BUY_STAT_EXPORT;
            }
            else
            {
                Context["isPrint"]= LimitSetting.LIMIT_SUPPLY_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BUY_STAT_EXPORT;
            }
            // The QC item shows only when both the user config and the view right are true.
            Context["showQCItem"] = UserConfigSetting.AllowBuyQC && LimitSetting.LIMIT_BUYQC_REPORT_VIEW;
        }

        public IPublicAppService PublicAppService { get; }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageTitle = string.Format("{0}采购统计明细表", (pageParams.InputType == "G") ? "商品" : "供货商") };
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var configs = base.GetPageConfigID(pageConfigID);

            // The Contains check means key "383" is only rewritten when the base result already
            // has it, and never added. Other input types return the base mapping unchanged.
            if (pageParams.InputType == "J" && configs.Keys.Contains("383"))
            {
                configs["383"] = "384";
            }

            return configs;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base id is kept only when InputType is neither "G" nor "J".
            string config = base.InitConfigId(entity);

            if (pageParams.InputType == "G")
            {
                config = "LIMIT_GOODS_BUY_STAT_DETAIL";
            }
            if (pageParams.InputType == "J")
            {
                config = "LIMIT_SUPPLY_BUY_STAT_DETAIL";
            }
            // Every result ends in "_0". For example, "G" yields "LIMIT_GOODS_BUY_STAT_DETAIL_0".
            return string.Format("{0}_0", config);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// The service must be resolved first, because it supplies the "buyOrder" column rights for
        /// the current session's EID.
        /// </summary>
        public StatTypeBuyDetailBase()
        {
            PublicAppService = Resolve<IPublicAppService>();
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("buyOrder", SessionManager.EID);
        }
    }
}
