/*
 * Runs the bill apportion detail query for the report framework. SetQueryParams stores the page
 * parameters and normalizes both dates to yyyy-MM-dd. Query then turns those parameters into
 * stored-procedure arguments and returns the procedure's table. AddSummaryItems adds the
 * framework's summary columns.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail
{
    [Serializable]
	public class BillApportionDetailDataProvider : ReportMemoryDataSource<BillApportionDetailPageParam>
	{
		public BillApportionDetailDataProvider(BillApportionDetailPageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams)
		{
		}

		/// <summary>
		/// Each optional text filter is sent as an empty string when null or empty, so the
		/// procedure never gets a null for those. Numeric range bounds and Ishead are passed as
		/// they are. The operator comes from the session and the store list from user settings, not
		/// from the page parameters.
		/// </summary>
		protected override DataTable Query()
		{
			
			var ps = new SqlDbParameters();
			ps.Add("@OperatorID", SessionManager.EID);
			ps.Add("@BillType", queryParams.BillType);		
			ps.Add("@EndDate", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
			ps.Add("@StartDate", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
			ps.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);			
			ps.Add("@SIDs", UserInfoSetting.SID);
			ps.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
			ps.Add("@DealBIDs", queryParams.DealBIDs.IsNullOrEmpty() ? "" : queryParams.DealBIDs);
			ps.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
			ps.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
			ps.Add("@Makers", queryParams.Makers.IsNullOrEmpty() ? "" : queryParams.Makers);
			ps.Add("@KIDs", queryParams.KIDs.IsNullOrEmpty() ? "" : queryParams.KIDs);
			ps.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
			ps.Add("@BrandIds", queryParams.BrandIds.IsNullOrEmpty() ? "" : queryParams.BrandIds);
			ps.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
			ps.Add("@PtypeIds", queryParams.PtypeIds.IsNullOrEmpty() ? "" : queryParams.PtypeIds);
			ps.Add("@MinXJTotal", queryParams.MinXJTotal);
			ps.Add("@MaxXJTotal", queryParams.MaxXJTotal);
			ps.Add("@MinMLTotal", queryParams.MinMLTotal);
			ps.Add("@MaxMLTotal", queryParams.MaxMLTotal);
			ps.Add("@Ishead", queryParams.Ishead);
			ps.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
			// The context is disposed as soon as the table comes back, so the returned DataTable
			// must not depend on an open connection.
			using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				return db.QueryDataTable("Web_BillApportionDetail", ps);
			}
		}

		/// <summary>
		/// A null argument is ignored and the previous parameters stay in place.
		/// </summary>
		public override void SetQueryParams(BillApportionDetailPageParam argument)
		{
			if (argument == null)
			{
				return;
			}
			// The argument object itself is stored and then changed in place, so the caller's
			// dates are rewritten as well.
			this.queryParams = argument;
			if (!string.IsNullOrEmpty(queryParams.StartDate))
			{
				// Convert.ToDateTime throws FormatException on text it cannot parse. A value with
				// a time part is cut down to its date.
				queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
			}
			if (!string.IsNullOrEmpty(queryParams.EndDate))
			{
				queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
			}
		}

		public override void AddSummaryItems(SummaryItemCollection items)
		{
			base.AddSummaryItems(items);
			// Adds the custom-text summary items after the base ones; whether text sums apply
			// comes from the user setting.
			this.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
		}

		public override string reportName()
		{
			string title =  "单据现结分摊明细";
			return title;
		}

	}
}
