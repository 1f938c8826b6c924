/*
 * Sets page context flags for the production order generation view from its start parameters.
 * Procedure options stay hidden and off unless the bill type is the self-made task bill and the
 * user setting allows process functions, while material options are always copied through.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    /// <summary>
    /// 生成生产单配置controller类
    /// </summary>
    public class ProduceExcelConfigure : ParamsPagerController<ProduceExcelInfo>
    {
        /// <summary>
        /// 参数若不参加HTML，在这里赋值
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Defaults are written first so the procedure keys exist in Context even when the
            // condition below fails.
            Context["IsVisible"] = false;
            Context["Procedure"] = false;
            Context["ProcedureEnabled"] = false;

            if (pageParams.BillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE
                 && UserConfigSetting.allowprocessfunction == true)
            {
                Context["IsVisible"] = true;
                Context["Procedure"] = pageParams.IsProcedure;
                Context["ProcedureEnabled"] = pageParams.ProcedureEnabled;
            }

            Context["Material"] = pageParams.IsMaterial;
            Context["MaterialEnabled"] = pageParams.MaterialEnabled;
        }
    }
}
