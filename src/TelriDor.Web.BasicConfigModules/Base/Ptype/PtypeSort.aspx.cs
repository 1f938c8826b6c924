/*
 * Code-behind for the product sort page. Initialize first publishes price masks and price names,
 * then the tree switch, the current sort Order and a paged product data source. It then builds the
 * category tree using that Order. SaveOrder hands the edited ordering to PtypeAppService. The
 * Categories step reads IsShowTree back out of Context, so that key must be stored before it.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeLimitValidator), PtypePagePowerItem.SeePage)]
    public partial class PtypeSort : PTypePage<PtypeListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.SetContextLimit();
            this.Context["IsShowTree"] = BaseUtils.GetTreeIsShow("Bas_PType");
            this.Context["UseATypeFrom"] = UserConfigSetting.UseAtypeFrom;
            this.Context["Order"] = this.pageParams.Order;
            var path = GetSkinFile("images/workbench/BomAdd.png", this.Session);
            this.pageParams.Path = path;
            this.Context["path"] = this.pageParams.Path;
            this.Context["Ptypes"] = new PTypeListPagerDataSource(this.pageParams);
            // Casts the IsShowTree value stored just above back to bool, so this line depends on
            // that assignment. The tree is built with pageParams.Order, where the list page passes
            // 0.
            this.Context["Categories"] = (bool)this.Context["IsShowTree"] ?
                    new DbTreeDataSource(BaseUtils.GetTreeViewData("00001", "Bas_PType", this.pageParams.Order), "fullname", "typeid", "parid", "root") :
                    null;//直接在ASPX页面控制
        }

        /// <summary>
        /// As on the list page, the base result is replaced, so the id is "PtypeSort_0" whatever
        /// the entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configPrefix = base.InitConfigId(entity);

            configPrefix = "PtypeSort";

            return $"{configPrefix}_0";

        }

        [WebMethod]
        public void SaveOrder(List<PTypeOrderInput> orders)
        {
            // Any failure is rethrown as a plain Exception carrying only the original message, so
            // callers get the text but not the original exception type or stack.
            try
            {
                PtypeAppService.SaveOrder(orders);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Publishes one mask per price column: "" when the limit allows viewing and "****"
        /// otherwise; costprice and gprofit both follow LIMIT_CHECKCOSTPRICE. It then names each
        /// price from Bas_PriceNameSet, but unlike the list page the key uses filedname as stored,
        /// without lower-casing, followed by "name".
        /// </summary>
        private void SetContextLimit()
        {
            this.Context["prebuyprice1Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
            this.Context["prebuyprice2Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
            this.Context["prebuyprice3Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
            this.Context["prebuyprice4Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
            this.Context["prebuyprice5Text"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
            this.Context["topbuypriceText"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";
            this.Context["presaleprice1Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            this.Context["presaleprice2Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            this.Context["presaleprice3Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            this.Context["presaleprice4Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            this.Context["presaleprice5Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
            this.Context["presaleprice6Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
            this.Context["presaleprice7Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
            this.Context["presaleprice8Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
            this.Context["presaleprice9Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
            this.Context["presaleprice10Text"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";
            this.Context["referpriceText"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE ? "" : "****";
            this.Context["retailpriceText"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
            this.Context["topsalepriceText"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
            this.Context["lowsalepriceText"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";
            this.Context["costpriceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["gprofitText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            string sql = "SELECT *FROM Bas_PriceNameSet";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                foreach (var item in dbContext.Select(sql))
                {
                    // setname is used when non-empty, otherwise defaultname; a later row with the
                    // same key overwrites an earlier one.
                    Context[item.GetValue<string>("filedname") + "name"] = string.IsNullOrEmpty(item.GetValue<string>("setname")) ? item.GetValue<string>("defaultname") : item.GetValue<string>("setname");
                }
            }

        }
    }

}
