/*
 * Query-form page that, after base initialization, sets both the startDate and endDate context
 * values from ApplicationUtil.GetCruDate().
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable
{
	// 应收/应付/明细页面的查询项界面
	public class MxQuery:Page
    {
		// 页面初始化
		public override void Initialize()
		{
			base.Initialize();
			Context["startDate"] = ApplicationUtil.GetCruDate();
			Context["endDate"] = ApplicationUtil.GetCruDate();
		}
    }
}
