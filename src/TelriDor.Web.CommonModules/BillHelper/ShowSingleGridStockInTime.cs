/*
 * Fills the context for a single-grid stock-in-time view from the incoming page parameters and the
 * user's settings. The grid data comes from a data provider built on those parameters. The other
 * context values are display switches: masks for price columns, cargo-space use, whether the wx
 * quantity is shown, and read-only or enabled flags for the quantity column.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class ShowSingleGridStockInTime : ParamsPagerController<ShowSingleGridStockInTimePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["StockInTimeDataSource"] = new ShowSingleGridStockInTimetDataProvider(pageParams);
            // The name is wrapped in 【】 brackets. For example, "A" becomes "【A】", and a null name
            // gives "【】".
            Context["kfullname"] = string.Format("【{0}】", pageParams.KFullName);
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            // Each price permission works the same way: if it is true, the page gets an empty
            // string; if it is false, it gets the "****" mask.
            Context["showPrice1"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : ("****");
            Context["showPrice2"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : ("****");
            Context["showPrice3"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : ("****");
            Context["showPrice4"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : ("****");
            Context["showCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : ("****");
            Context["showRecPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : ("****");
            Context["billtype"] = pageParams.BillType;
            if (pageParams.BillType == (int)BillType.CHANGE_PRICE_VCHTYPE)
            {
                // For a change-price bill, cargo space also needs Costing to be 3 or 4. With
                // mngcargospace true and Costing 1, the result is false.
                Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace && (UserConfigSetting.Costing == 4 || UserConfigSetting.Costing == 3);
            }
            else
            {
                Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            }
            // The eleven bill types 165 through 175 always show the wx quantity on S1 or S3
            // versions. Every other case falls back to the Ifwx parameter.
            if (new List<int>() { 165, 166, 167, 168, 169, 170, 171, 172, 173, 174, 175 }.Contains(pageParams.BillType) && (VersionInfo.IsS1Version() || VersionInfo.IsS3Version()))
            {
                Context["showwxqty"] = true;
            }
            else
            {
                Context["showwxqty"] = pageParams.Ifwx;
            }
            bool bqtyReadOnly = false;
            // The quantity is read-only if any one of the audit, modal or read-only flags is set.
            bqtyReadOnly = pageParams._auditFlag || pageParams.ismodalform || pageParams._isreadonly;
            Context["bqtyReadOnly"] = bqtyReadOnly;
            Context["isShowqty"] = true;
            // This is false only when the bill is audited, read-only and not in edit mode. For
            // example, an audited bill alone still gives true.
            Context["isEnableqty"] = !pageParams._auditFlag || !pageParams._isreadonly || pageParams._isEdit;
            Context["isVisible"] = pageParams._isVisibleBtn;
            // The stored value is the opposite of the isVirtualStock setting.
            Context["isusevirtualstock"] = !TelriDor.Web.Config.UserConfigSetting.isVirtualStock; // 是否使用脱机虚拟库存 0 脱机 1 非脱机
        }
    }
}
