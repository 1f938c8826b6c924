/*
 * Sets up the cargo-type selector page: pager button count, header checkbox from IfMult, and a
 * data provider built from the page parameters.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

/// <summary>
/// 类型选择类
/// </summary>
namespace TelriDor.Web.CommonModules.ReportSelectors.ReportCargoTypeSelector
{
	public class ReportCargoTypeSelector : ParamsPagerController<ReportCargoTypeSelectorPageParam>
    {
		#region 初始化

		public override void Initialize()
        {
            base.Initialize();
			Context["PagerNumericButtonCount"] = 10;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ReportCargoTypeSelectorDataProvider(pageParams);
        }

		#endregion


	}
}
