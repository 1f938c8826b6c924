/*
 * Backs the bill cash-settlement apportion detail report page and its Ajax calls. Initialize fills
 * the page context with default dates, permission flags, localized column titles and a data
 * provider built from the current page parameters. Save and GetLoadUrl pass their input straight
 * to the domain service and SelectorUtilsService. ApportionDetailAll runs the same report query
 * with the caller's parameters and hands the full result table to the domain service, which builds
 * the apportion records.
 */
using System;
using System.Collections.Generic;
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;

using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service;
using TelriDor.Web.CommonModules.Selectors;

using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail
{
	/// <summary>
	/// 页面生成
	/// </summary> 
	public class BillApportionDetail : ReportBaseController<BillApportionDetailPageParam>, ILimitPageID
	{
		/// <summary>
		/// Resolved once in the constructor and used by Save and ApportionDetailAll.
		/// </summary>
		public IBillApportionDetailDomianService billapportionDetailDomianService { get; }

		public BillApportionDetail()
		{
			billapportionDetailDomianService = Resolve<IBillApportionDetailDomianService>();
		}

		public override void Initialize()
		{
			base.Initialize();


			// Default range runs from the first day of the current month to today; the provider
			// normalizes these dates when parameters are set.
			Context["startdate"] = UserConfigSetting.MothFirstDay;
			Context["enddate"] = UserConfigSetting.NowDate;

			Context["isprint"] = LimitSetting.LIMIT_BILL_SHARE_DETAIL_PRINT;
			Context["isexport"] = LimitSetting.LIMIT_BILL_SHARE_DETAIL_EXPORT;
			Context["ismodify"] = LimitSetting.LIMIT_BILL_SHARE_DETAIL_MODIFY;
			Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
			Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
			Context["dealbcodetitle"] = AppLanguage.GetText("BTYPE_DEALBCODE", "往来单位编号");
			Context["dealbnametitle"] = AppLanguage.GetText("BTYPE_DEALBNAME", "往来单位名称");
			// The trailing full-width colon is part of the label the page shows.
			Context["usercodetitle"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") + "：";

			// The provider is built from the page parameters at load time, so the first render
			// uses the same filters the page opened with.
			Context["BillDataSource"] = new BillApportionDetailDataProvider(pageParams);
			Context["SkipDrawingLoad"] = pageParams.IsSkipFirstSearch;
		}

		public override ReportPageInfo GetPageInfo()
		{
			return new ReportPageInfo { PageID = "LIMIT_BILL_SHARE_DETAIL_SEARCH", PageTitle = "单据现结分摊明细" };
		}

		/// <summary>
		/// 保存方法
		/// </summary>
		/// <param name="input">页面数据集合</param>
		[WebMethod]
		public List< BillApportionDetailOutPut>Save(List<BillApportionDetailInput> input)
		{
			 // Returns whatever the domain service produces for the submitted rows; this
			 // controller adds no checks.
			 return billapportionDetailDomianService.Save(input);
		}

		/// <summary>
		/// 根据单据类型生成链接
		/// </summary>
		/// <param name="billtype">单据类型</param>
		/// <returns>BillLoadUrl</returns>
		[WebMethod]
		public BillLoadUrl GetLoadUrl(int  billtype)
		{
			return SelectorUtilsService.GetLoadUrl(billtype);
		}

		[WebMethod]
		public List<BillApportion> ApportionDetailAll(BillApportionDetailPageParam pageParam)
		{
			// The flag is cleared on the incoming parameters before the provider is built from
			// them.
			pageParam.IsSkipFirstSearch = false;
		
			var data = new BillApportionDetailDataProvider(pageParam).QueryData;
			// An empty list is returned, not null, when the query gives nothing.
			if (data == null || data.Rows.Count == 0)
			{
				return new List<BillApportion>();
			}
			// The domain service needs both billnumberid and billtype columns, so a table without
			// either also yields an empty list.
			if (!data.Columns.Contains("billnumberid") || !data.Columns.Contains("billtype"))
			{
				return new List<BillApportion>();
			}
			 return billapportionDetailDomianService.ExecApportionDetailAll(data);
		}
		/// <summary>
		/// Fixed key returned through ILimitPageID.
		/// </summary>
		public string GetLimitPageID()
		{
			return "REPORT.ARAP.BillApportionDetailColum";
		}
	}
}
