/*
 * Exposes the configured send time and a lookup that resolves a typed filter to one template
 * usable for a given bill type.
 */
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	using System.Linq;

	using Galbenia.Web;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.Script;

	/// <summary>
	/// 短信发送模板配置选择器
	/// </summary>
	public class SmsTemplateSendConfigSelector : DbPage
	{
		public override void Initialize()
		{
			base.Initialize();
			Context["SendTime"] = UserConfigSetting.SMSSendTime;
		}

		[WebMethod]
		public IHashObject GetTemplateByUsercodeORFullname(string filter,string billType)
		{
			DbHelper.AddParameter("@Filter", filter);
			DbHelper.AddParameter("@BillType", billType);

			var list = DbHelper.Select("select * from SMSTemplate where " +
				"(templatetype=0 OR smsbilltype=@BillType ) and " +
				"(smstemplatecode like '%'+@Filter+'%' or smstemplatename like '%'+@Filter+'%' )");

			// Returns a row only when exactly one template contains the filter in its code or
			// name. If "A1" matches both "A10" and "A11", or nothing matches, the result is null.
			// An empty filter matches every template.
			return list != null && list.Count == 1 ? list[0] : null;
		}
	}
}
