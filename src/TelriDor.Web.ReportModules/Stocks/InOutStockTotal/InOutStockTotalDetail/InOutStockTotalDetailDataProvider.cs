/*
 * Pages the in/out stock detail rows through the Comm_StockChangeRep_Mx stored procedure. Query
 * turns the first-row offset and page size into a page number. It then reads the total row count
 * and the inbound and outbound quantity sums from output parameters into sumData. GetResultTable
 * splits each row's signed qty into rqty and cqty columns. AddSummaryItems and DoSum then hand
 * sumData to the report footer.
 */
using Galbenia.Web.Script;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalDetail
{
	/// <summary>
	/// 出入库明细
	/// </summary>
	[Serializable]
	public class InOutStockTotalDetailDataProvider : ReportSpDataSource<InOutStockTotalDetailPageParam>
	{
		/// <summary>
		/// 初始化InOutStockTotalDetailDataProvider
		/// </summary>
		/// <param name="param"></param>
		public InOutStockTotalDetailDataProvider(InOutStockTotalDetailPageParam param)
			: base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
		{

			IsFirstSkipQuery = false;
		}


		/// <summary>
		/// 设置QueryParams跳过格式化
		/// </summary>
		/// <param name="argument"></param>
		public override void SetQueryParams(InOutStockTotalDetailPageParam argument)
		{
			// The argument object is kept as is, not copied, so later changes to it are seen by
			// the next query.
			queryParams = argument;
		}

		/// <summary>
		/// 主查询
		/// </summary>
		/// <param name="first"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		protected override DataTable Query(int first, int count)
		{
			SqlDbParameters param = new SqlDbParameters();
			decimal _pageNo = 1;
			if (count != 0)
			{
				// Example: first 40 and count 20 give ceiling(41/20), which is page 3. A count of
				// 0 keeps page 1 and avoids dividing by zero.
				_pageNo = Math.Ceiling((first + 1) / (decimal)count);
			}

			param.Add("@OperatorID", SessionManager.EID);
			param.Add("@StartDate", queryParams.StartDate);
			param.Add("@EndDate", queryParams.EndDate);
			param.Add("@PID", queryParams.PID);
			param.Add("@KID", queryParams.KID.AsEmptyIfNull());
			param.Add("@EID", queryParams.EID.AsEmptyIfNull());
			param.Add("@Categoryid", queryParams.Categoryid.AsEmptyIfNull());
			// Example: "pdate" and "desc" give "pdate desc". A token holding other characters,
			// such as a space, becomes empty, so two rejected tokens send a single space.
			param.Add("@OrderBy", AsSortToken(queryParams.SortField) + " " + AsSortToken(queryParams.SortType));
			param.Add("@PageNo", _pageNo);
			param.Add("@PageSize", count);
			// The three output parameters are read back after the call, and the sums use precision
			// 28 and scale 8.
			param.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
			param.Add("@Sum_rqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, (byte)28, (byte)8);
			param.Add("@Sum_cqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, (byte)28, (byte)8);

			DataTable[] dts = null;
			using (IDbContext db = DbContextFactory.Create())
			{
				dts = db.ExecuteProcedureEx("Comm_StockChangeRep_Mx", param);
			}
			// The procedure has to return two result sets, rows first and sums second, or indexing
			// throws IndexOutOfRangeException.
			DataTable dt = dts[0];
			DataTable sumDt = dts[1];

			// When the page has no rows, the item count and sumData keep whatever values they held
			// before.
			if (dt.Rows.Count > 0)
			{
				SetItemCount(param.Get<int>("@RowCount"));
				sumData.Clear();
				sumData.Add("rqty", param.Get<decimal>("@Sum_rqty"));
				sumData.Add("cqty", param.Get<decimal>("@Sum_cqty"));
				SumDataAdd(sumData, sumDt, true, true, UserConfigSetting.IsUseDefineTextSum);
			}
			return GetResultTable(dt);
		}

		/// <summary>
		/// 合计
		/// </summary>
		/// <param name="items"></param>
		/// <param name="sumData"></param>
		public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
		{
			// Totals are added only after a query has filled sumData.
			if (sumData.Count > 0)
			{
				items.Add("rqty", sumData["rqty"]);
				items.Add("cqty", sumData["cqty"]);
				base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
			}
		}

		/// <summary>
		/// 合计项  count(*)
		/// </summary>
		/// <param name="itemCount"></param>
		/// <returns></returns>
		protected override IHashObject DoSum(out int itemCount)
		{
			itemCount = rowCount.GetValue<int>("intRowCount", 0);
			return sumData;
		}

		public DataTable GetResultTable(DataTable dt)
		{
			// Adding these columns throws DuplicateNameException if the table already has rqty or
			// cqty.
			dt.Columns.Add("rqty", typeof(decimal));
			dt.Columns.Add("cqty", typeof(decimal));
			GetPreDateQtyOrTotal(0);
			GetPreDateQtyOrTotal(1);
			foreach (DataRow row in dt.Rows)
			{
				// Non-negative qty goes to rqty, except for bill type 23, whose non-negative qty
				// becomes a negative cqty. Negative qty goes to cqty as its absolute value.
				// Example: qty -5 gives cqty 5, and qty 3 with bill type 23 gives cqty -3.
				if ((decimal)row["qty"] >= 0 && (int)row["billtype"] != 23)
				{
					row["rqty"] = ((decimal)row["qty"]).ToQty();

				}
				else if ((decimal)row["qty"] >= 0 && (int)row["billtype"] == 23)
				{
					row["cqty"] = -Math.Abs((decimal)row["qty"]).ToQty();

				}
				else
				{
					row["cqty"] = Math.Abs((decimal)row["qty"]).ToQty();

				}
			}
			return dt;
		}

		/// <summary>
		/// When several rows come back, the last row's values win, and no rows gives 0. An nFlag of
		/// 0 returns the quantity, and any other value returns the total.
		/// </summary>
		public decimal GetPreDateQtyOrTotal(int nFlag)
		{
			decimal returnqty = 0;
			decimal returntotal = 0;
			SqlDbParameters sqlap = new SqlDbParameters();
			sqlap.Add("@OperatorID", SessionManager.EID);
			sqlap.Add("@StartDate", queryParams.StartDate);
			sqlap.Add("@PID", queryParams.PID);
			sqlap.Add("@KID", queryParams.KID);
			sqlap.Add("@EID", queryParams.EID);
			DataTable dt = null;
			using (IDbContext db = this.DbContextFactory.Create())
			{
				dt = db.QueryDataTable("Gp_GetPreDateQtyOrTotal", sqlap);
			}
			foreach (DataRow row in dt.Rows)
			{
				returnqty = Convert.ToDecimal(row["qty"]);
				returntotal = Convert.ToDecimal(row["total"]);
			}
			if (nFlag == 0)
			{
				return returnqty;
			}
			else
			{
				return returntotal;
			}
		}


		public override string reportName()
		{
			return "进销存汇总表";
		}

		/// <summary>
		/// Returns the value unchanged if it holds only letters, digits, '_' or '.', and an empty
		/// string otherwise. Null or empty input also gives an empty string, and
		/// char.IsLetterOrDigit accepts Unicode letters as well.
		/// </summary>
		private static string AsSortToken(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			foreach (char c in value)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
				{
					return string.Empty;
				}
			}
			return value;
		}
	}
}
