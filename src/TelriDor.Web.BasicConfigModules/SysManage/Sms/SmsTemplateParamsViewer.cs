/*
 * Chooses the placeholder list shown for a template, based on the billtype page parameter. Several
 * codes share one list, and a code not listed here leaves TemplateParams unset.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	/// <summary>
	/// 模板参数预览
	/// </summary>
	public class SmsTemplateParamsViewer:Page
	{
		public override void Initialize()
		{
			base.Initialize();
			var billType = pageParams.GetValue<string>("billtype");
			switch (billType)
			{

				case "300":
					Context["TemplateParams"] = "@单据编号、@往来单位、@出库仓库、@说明、@摘要、@商品名称、@销售数量、@销售单位、@基本计量单位、@价税合计、@签名";
					break;
				case "11":
					Context["TemplateParams"] = "@单据编号、@往来单位、@出库仓库、@说明、@摘要、@运单号、@承运单位、@商品名称、@销售数量、@销售单位、@基本计量单位、@价税合计、@签名";
					break;
				case "45":
				case "402":
					Context["TemplateParams"] = "@单据编号、@往来单位、@出库仓库、@说明、@摘要、@商品名称、@销售数量、@销售单位、@基本计量单位、@价税合计、@签名";
					break;
				case "301":
				case "34":
				case "6":
				case "400":
					Context["TemplateParams"] = "@单据编号、@往来单位、@入库仓库、@说明、@摘要、@商品名称、@采购数量、@采购单位、@基本计量单位、@价税合计、@签名";
					break;
				case "66":
				case "4":
					// Both codes use this list and differ only in the account placeholder: "66"
					// adds the payable one and "4" the receivable one.
					Context["TemplateParams"] = "@单据编号、@结算单位、@说明、@摘要、@本币金额、" + (billType == "66" ? "@应付账款、" : "@应收账款、") + "@签名";
					break;
				case "404":
				case "405":
					Context["TemplateParams"] = "@单据编号、@往来单位、@说明、@摘要、@价税合计、@签名";
					break;
			}
		}
	}
}
