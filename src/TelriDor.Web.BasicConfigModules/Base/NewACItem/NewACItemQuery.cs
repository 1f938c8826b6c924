/*
 * Entry page of the account item module. Initialize reads itemtype (0 when absent) and picks the
 * caption for types 1 to 3 or the default. It exposes that caption, the Finance setting and the
 * account-view permission to the template.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.NewACItem {
	/// <summary>
	/// 会计科目模块
	/// </summary>
	public class NewACItemQuery : Galbenia.Web.Script.Page {
		public override void Initialize() {
			base.Initialize();
			string caption = "";
			switch (pageParams.GetValue<int>(NewACItemDataParam.EnumField.itemtype.ToString(),0)) {
				case 1:
					caption = "费用";
					break;
				case 2:
					caption = "收入";
					break;
				case 3:
					caption = "账户";
					break;
				default:
					caption = "生产类型";
					break;
			}
			Context[NewACItemDataParam.EnumField.title.ToString()] = caption;
			Context[NewACItemDataParam.EnumField.finance.ToString()] = UserConfigSetting.Finance;
			// The permission is stored as a bool here, while the list pages turn it into
			// replacement text.
			Context[NewACItemDataParam.EnumField.accountlimit.ToString()] = LimitSetting.LIMIT_ALLOWACCOUNT_VIEW;
		}
	}
}
