/*
 * Prepares the asset opening-data list page by setting its query scheme, permission flags, date
 * bounds and grid data source in the page context. Edit, delete, add and import rights depend on
 * the account state from PeriodService. The date bounds come from the accounting period just
 * before the start period.
 */
using System;
using Ac.Business.Core.Bill;//账套服务类
using Ac.Model.Enum.Report; //账套报表方案
using Ac.Web.Core;

namespace Ac.Web.Ui.Pages.Asset.Basic
{
	public class AssetInitList : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();

			this.Context.SetQuerySchemeDataSource(QuerySchemeType.AssetInitiDataList);

			int currentSid =LoginUserInfo.Sid;

			// isOpen is true when IsAccountOpening returns false; add, update, delete and import
			// need it, while print and export depend only on user permission.
			bool isOpen=!PeriodService.IsAccountOpening(currentSid);

			Context["isOpen"] = isOpen;
			Context["Limit_AssetInitiData_Add"] = UserPermission.Limit_AssetInitiData_Add && isOpen;
			Context["Limit_AssetInitiData_Update"] = UserPermission.Limit_AssetInitiData_Update && isOpen;
			Context["Limit_AssetInitiData_Delete"] = UserPermission.Limit_AssetInitiData_Delete && isOpen;
			Context["Limit_AssetInitiData_Print"] = UserPermission.Limit_AssetInitiData_Print;
			Context["Limit_AssetInitiData_Export"] = UserPermission.Limit_AssetInitiData_Export;
			Context["Limit_AssetInitiData_Import"] = UserPermission.Limit_AssetInitiData_Import && isOpen;

			var startPeriod =PeriodService.GetStartUsingPeroidInfo(currentSid);//获取期初账套期间
			// Without a start period the date bounds are empty, but the grid data source is still
			// set.
			if (startPeriod == null)
			{
				Context["PostingDateStart"] = string.Empty;
				Context["PostingDateEnd"] = string.Empty;
				Context["GridDataSource"] = new AssetInitiDataListDataSource(null);
				return;
			}

			///处理逻辑，选中期初期间的上一个会计期间
			Models.Ac_Bas_Period_Db initPeriod = DbManger.GetFirst<Models.Ac_Bas_Period_Db>(p => p.Sid == currentSid
				&& p.FYear == (startPeriod.FMonth == 1 ? startPeriod.FYear - 1 : startPeriod.FYear)
				&& p.FMonth == (startPeriod.FMonth == 1 ? 12 : startPeriod.FMonth - 1));

			// initPeriod is the period just before the start period: month 1 of year Y maps to
			// month 12 of Y-1, and month 5 maps to month 4; if none exists, both dates are empty.
			Context["PostingDateStart"] = initPeriod != null ? initPeriod.FbeginData.Format("yyyy-MM-dd") : string.Empty;
			Context["PostingDateEnd"] = initPeriod != null ? initPeriod.FEndData.Format("yyyy-MM-dd") : string.Empty;
			Context["GridDataSource"] = new AssetInitiDataListDataSource(null);
		}
	}
}
