/*
 * Prepares the virtual-stock prompt page. A VirtualStockPromptDataProvider built from the page
 * parameters is the data source. The batch-detail column flags are turned on only when
 * VirtualInventoryJudgment is 2. VirtualStockMode decides whether a confirm button is offered.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System;
using System.Collections;
using System.Web;

namespace TelriDor.Web.CommonModules.PassAlertForm
{
    public class VirtualStockPrompt : ParamsPagerController<VirtualStockPromptPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["VirtualStockPromptDataSource"] = new VirtualStockPromptDataProvider(this.pageParams);
            // Each flag needs both its own config switch and VirtualInventoryJudgment == 2; for
            // example, IfUseProduceDate true with a judgment of 1 gives false.
            this.Context["ProduceDate"] = UserConfigSetting.IfUseProduceDate && UserConfigSetting.VirtualInventoryJudgment == 2;
            this.Context["ValidDate"] = UserConfigSetting.IfUseValidDate && UserConfigSetting.VirtualInventoryJudgment == 2;
            this.Context["ItemID"] = UserConfigSetting.IsFreeItem && UserConfigSetting.VirtualInventoryJudgment == 2; //是否启用批次号/自由项
            this.Context["GoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.VirtualInventoryJudgment == 2;  //是否启用批号
            this.Context["CargoID"] = UserConfigSetting.mngcargospace && UserConfigSetting.VirtualInventoryJudgment == 2; //是否启用货位
            // Mode 2 hides the OK button, leaving only close; the close button shows in every
            // mode.
            if (UserConfigSetting.VirtualStockMode == 2)
            {
                this.Context["ShowOK"] = false;//确认按钮显示
                this.Context["ShowClose"] = true; //取消按钮显示
            }
            else
            {
                this.Context["ShowOK"] = true;//确认按钮显示
                this.Context["ShowClose"] = true; //取消按钮显示
            }
        }
    }

    [Serializable]
    public class VirtualStockPromptPageParam : PageBaseParams
    {
        public IList VirtualStockTable { get; set; }
    }
}
