/*
 * Query-form page that runs only the base Page initialization and sets no context values of its
 * own.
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
	public class QueryMaker:Page
    {
		// 页面初始化
		public override void Initialize()
		{
			base.Initialize();
		}
    }
}
