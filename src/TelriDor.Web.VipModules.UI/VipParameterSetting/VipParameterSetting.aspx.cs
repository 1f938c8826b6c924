/*
 * Settings page for VIP options. Initialize copies the current UserConfigSetting values and the
 * point-rule list into Context for the page. Save hands the edited settings DTO to
 * VipParameterSettingAppService and clears the cached user configuration only when that save
 * succeeds, so later reads pick up the new values.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using TelriDor.Web.VipModules.Application.VipParameterSetting;
using TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos;
using System.Data;


namespace TelriDor.Web.VipModules.UI.VipParameterSetting
{
    public class VipParameterSetting : ParamsPagerController
    {

        
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 当前应用程序的依赖它的注入管理
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        public VipParameterSetting()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();

            Context["isT9"] = VersionInfo.IsS9Version();
            Context["rule"] = GetVipRule(pageParams);

            Context["MinCanUseCent"] = UserConfigSetting.MinCanUseCent;
            Context["VipCardBlurSearch"] = UserConfigSetting.VipCardBlurSearch;
            Context["VipCardDoNotInput"] = UserConfigSetting.VipCardDoNotInput;
            Context["UseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            Context["typeindex"] = UserConfigSetting.RepairItemsDiscountType;
            Context["jfindex"] = UserConfigSetting.RepairItemsIntegral;
            Context["ifvipovercheck"] = UserConfigSetting.VipOverage;
            Context["VipLowerNumber"] = UserConfigSetting.VipLowerNumber;
            Context["VipOverageSendcheck"] = UserConfigSetting.VipOverageSend;
            Context["UpgradePointCheck"] = UserConfigSetting.UpgradePoint;
            Context["UpgradePointToVipCheck"] = UserConfigSetting.UpgradePointToVip;
            Context["VipJfChangeHip"] = UserConfigSetting.VipJfChangeHip;
            Context["VipJfChangeNumber"] = UserConfigSetting.VipJfChangeNumber;
            Context["vipcardbaud"] = UserConfigSetting.Vipcardbaud;
            Context["vipcardcom"] = UserConfigSetting.Vipcardcom;
            // A stored card type of zero or below is replaced by 1, so the value sent to the page
            // is at least 1; for example, 0 or -2 becomes 1.
            Context["vipcardtype"] = UserConfigSetting.Vipcardtype <= 0 ? 1 : UserConfigSetting.Vipcardtype;
            Context["vipbillstoredbystypeid"] = UserConfigSetting.Vipbillstoredbystypeid;
            Context["newcardneedpassword"] = UserConfigSetting.Newcardneedpassword;

        }
        public DataTable GetVipRule(IHashObject queryParams)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                var date = ctx.QueryDataTable("SELECT * FROM Bas_VipPointRuleSet ORDER BY Title", null);

                // Clone copies only the schema, so the 不积分 row with id -1 can be placed first
                // before the real rules are copied in Title order.
                var dateTable = date.Clone();
                var dateRow = dateTable.NewRow();
                dateRow["title"] = "不积分";
                dateRow["id"] = "-1";
                dateTable.Rows.Add(dateRow);
                foreach (DataRow dataRow in date.Rows)
                {
                    object[] ary = dataRow.ItemArray;
                    // Rows are re-added from their item arrays because a DataRow already belonging
                    // to one table cannot be added to another.
                    dateTable.Rows.Add(ary);
                }
                return dateTable;
            }

        }
        #region AJAX方法定义

        [WebMethod]
        public bool Save(VipParameterSettingDto dto)
        {
            bool result = Manger.Resolve<VipParameterSettingAppService>().DoSave(dto);

            if (result)
            {
                // The cache is dropped only after a successful save, so a failed save leaves the
                // old cached values in use.
                UserConfigSetting.InvalidateCache();
            }

            return result;
        }
        #endregion

    }
}
