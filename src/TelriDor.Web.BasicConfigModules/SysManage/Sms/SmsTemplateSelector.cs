/*
 * Shows the templates usable for the billtype page parameter, meaning general templates plus those
 * bound to that type, or every template when the parameter is null or empty.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	/// <summary>
	/// 模板选择器
	/// </summary>
	public class SmsTemplateSelector:Page
	{
		public override void Initialize()
		{
			base.Initialize();
			Context["Templates"] = new SmsTemplatePagerSource(pageParams.GetValue<string>("billtype"));
		}
	}
}
