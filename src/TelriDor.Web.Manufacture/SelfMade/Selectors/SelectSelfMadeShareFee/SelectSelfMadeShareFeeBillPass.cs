/*
 * Controller for the approved-bill selector of type 706. It seeds the page with the same default
 * date range and bill type as the draft selector, adds no audit-status list, and hands the page
 * parameters to SelectSelfMadeShareFeeBillPassDataSource.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeShareFee
{
	/// <summary>
	/// 自制部外部费用通过审核Controller（706）
	/// </summary>
	[NeedLogin]
	public class SelectSelfMadeShareFeeBillPass : SelectBillBaseController<SelectSelfMadeShareFeeBillPassPageParams>
	{
		public override void Initialize()
		{
			Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
			Context["endDate"] = DateTime.Now.FormatCN();
			Context["DataSource"] = new SelectSelfMadeShareFeeBillPassDataSource(pageParams);
			// Kept as "706" to match the draft selector for the same bill type.
			Context["billtype"] = "706";
		}

		protected override void InitializeContext(InitializeContextList item)
		{
			item.AddContext("IfSType", UserConfigSetting.IfSType, false);
		}

		/// <summary>
		/// 获取单据加载信息
		/// </summary>
		/// <param name="billType">单据类型</param>
		/// <returns>具体值</returns>
		[WebMethod]
		public BillLoadUrl GetLoadUrl(int billType)
		{
			return SelectorUtilsService.GetLoadUrl(billType);
		}
	}
}
