/*
 * Supplies the business daily report's data and summary row, and masks prices the user may not
 * see. Query returns an empty table when IsFirst is true. Otherwise it runs the stored procedure,
 * records the distinct bill types it returned, and masks price columns row by row if the session
 * EID is not 2 and cost or sale price permission is missing. AddSummaryItems applies the same
 * permission rules to decide whether totals are shown or replaced by "****". IsContain is the
 * comma-list test both methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using System.Data;
namespace TelriDor.Web.ReportModules.BillCenter.BusinessDaily
{
    /// <summary>
    /// 经营日报的数据原
    /// </summary>
    [Serializable]
    public class BusinessDailyDataProvider : ReportMemoryDataSource<BusinessDailyPageParam>
	{
		/// <summary>
		/// Set by Query to the distinct billtype values of the last result, joined with commas;
		/// e.g. rows typed 11, 34, 11 give "11,34".
		/// </summary>
		protected string BillType = "";
		public BusinessDailyDataProvider(BusinessDailyPageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams)
		{
		}
		protected override DataTable Query()
		{
            // Only an explicit true skips the database; null or false runs the query.
            if (queryParams.IsFirst == true)
            {
                return new DataTable();
            }
			var ps = new SqlDbParameters();

			ps.Add("@OperatorId", SessionManager.EID);
			ps.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
			ps.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
			ps.Add("@StartDate", queryParams.StartDate);
			ps.Add("@EndDate", queryParams.EndDate);
			ps.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
			ps.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
			ps.Add("@PtypeIDS", queryParams.PtypeIDS.AsEmptyIfNull());
			ps.Add("@BrandIDS", queryParams.BrandIDS.AsEmptyIfNull());
			ps.Add("@StockTypeIDS", queryParams.StockTypeIDS.AsEmptyIfNull());
			ps.Add("@DealBIDS", queryParams.DealBIDS.AsEmptyIfNull());
			ps.Add("@BIDS", queryParams.BIDS.AsEmptyIfNull());
			ps.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
			ps.Add("@DIDS", queryParams.DIDS.AsEmptyIfNull());
			ps.Add("@KIDS", queryParams.KIDS.AsEmptyIfNull());
			ps.Add("@WIDS", queryParams.WIDS.AsEmptyIfNull());
			ps.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
			ps.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
			ps.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
			// Unlike the text filters around it, this value is passed without being turned into an
			// empty string.
			ps.Add("@DiyConditon", queryParams.DiyConditon);
			ps.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            ps.Add("@IncludePass",queryParams.IncludePass);
			ps.Add("@IncludeDraft", queryParams.IncludeDraft);
			ps.Add("@ShowPreferenceMoney", queryParams.ShowPreferenceMoney);
			ps.Add("@ShowSerial", queryParams.ShowSerial);
			// The context is disposed before returning, so masking works on the table already in
			// memory.
			using (var db = DbContextFactory.Create())
			{
				DataTable queryData = db.QueryDataTable("Web_Query_BusinessDaily", ps);
				var result = queryData.Select().Select(row => row["billtype"].ToString()).ToList();
				List<string> billTypes = result.Distinct().ToList();
				BillType = string.Join(",", billTypes.ToArray());

				// Masking is needed only when the session EID is not 2 and at least one of the two
				// price permissions is missing; otherwise the table is returned unchanged.
				if (SessionManager.EID != 2)
				{
					if (!LimitSetting.LIMIT_CHECKCOSTPRICE || !LimitSetting.LIMIT_CHECKSALEPRICE)
					{
						queryData = GetResultDataTable(queryData);
					}
				}
				return queryData;
			}
		}

		/// <summary>
		/// Masks price and amount columns in place and returns the same table. Without cost-price
		/// permission, rows typed 34, 6 or 161 lose all fourteen price, total and tax columns,
		/// while 21, 23, 201, 202 and 705 lose only the plain price and total pairs. Without
		/// sale-price permission, rows typed 11, 45, 160, 305 or 215 lose all fourteen. Each row is
		/// tested by its own billtype.
		/// </summary>
		public DataTable GetResultDataTable(DataTable dt)
		{
			string BillType = "";
			foreach (DataRow row in dt.Rows)
			{
				BillType = row["billtype"].ToString();

				if (SessionManager.EID != 2)
				{
					if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
					{
						// IsContain is given the single row type as target, so this is a
						// whole-token match: type 3 does not match 34.
						if (IsContain("34,6,161", BillType))
						{
							row["nmprice"] = "****";
							row["ntotal"] = "****";
							row["nmdiscountprice"] = "****";
							row["ndiscounttotal"] = "****";
							row["nmtaxprice"] = "****";
							row["ntaxtotal"] = "****";
							row["ntaxmoney"] = "****";
							row["mprice"] = "****";
							row["total"] = "****";
							row["mdiscountprice"] = "****";
							row["discounttotal"] = "****";
							row["mtaxprice"] = "****";
							row["taxtotal"] = "****";
							row["taxmoney"] = "****";

						}
						else if (IsContain("21,23,201,202,705", BillType))
						{
							row["nmprice"] = "****";
							row["ntotal"] = "****";

							row["mprice"] = "****";
							row["total"] = "****";
						}
					}

					if (!LimitSetting.LIMIT_CHECKSALEPRICE)
					{
						if (IsContain("11,45,160,305,215", BillType))
						{
							row["nmprice"] = "****";
							row["ntotal"] = "****";
							row["nmdiscountprice"] = "****";
							row["ndiscounttotal"] = "****";
							row["nmtaxprice"] = "****";
							row["ntaxtotal"] = "****";
							row["ntaxmoney"] = "****";
							row["mprice"] = "****";
							row["total"] = "****";
							row["mdiscountprice"] = "****";
							row["discounttotal"] = "****";
							row["mtaxprice"] = "****";
							row["taxtotal"] = "****";
							row["taxmoney"] = "****";
						}
					}
				}

			}

			return dt;
		}

		public override void AddSummaryItems(SummaryItemCollection items)
		{
			// Totals are shown in full when the session EID is 2, or when both price permissions
			// are held.
			if (SessionManager.EID != 2)
			{

                if (LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE)
				{
					items.Add("total");
					items.Add("ntotal");
					items.Add("discounttotal");
					items.Add("ndiscounttotal");
					items.Add("taxmoney");
					items.Add("ntaxmoney");
					items.Add("taxtotal");
					items.Add("ntaxtotal");
					items.Add("profit");
				}
				else
				{
					// Totals are masked when a missing permission could affect the filtered bill
					// types: no cost permission with an empty filter or one naming a cost type, or
					// no sale permission with an empty filter or one naming a sale type. E.g. no
					// cost permission, sale permission held, filter "11": 11 is not in the cost
					// list, so real totals are used.
					if ((!LimitSetting.LIMIT_CHECKCOSTPRICE &&
                        (queryParams.BillType.AsEmptyIfNull() == string.Empty || IsContain("34,6,161,21,23,201,202,705", queryParams.BillType.AsEmptyIfNull()))) ||
						(!LimitSetting.LIMIT_CHECKSALEPRICE && (queryParams.BillType.AsEmptyIfNull()==string.Empty || IsContain("11,45,160,305,215", queryParams.BillType.AsEmptyIfNull()))))
					{
						items.Add("total", "****");
						items.Add("ntotal", "****");
						items.Add("discounttotal", "****");
						items.Add("ndiscounttotal", "****");
						items.Add("taxmoney", "****");
						items.Add("ntaxmoney", "****");
						items.Add("taxtotal", "****");
						items.Add("ntaxtotal", "****");
						items.Add("profit", "****");
					}
					else
					{
						items.Add("total");
						items.Add("ntotal");
						items.Add("discounttotal");
						items.Add("ndiscounttotal");
						items.Add("taxmoney");
						items.Add("ntaxmoney");
						items.Add("taxtotal");
						items.Add("ntaxtotal");
						items.Add("profit");
					}
				}
			}
			else
			{
				items.Add("total");
				items.Add("ntotal");
				items.Add("discounttotal");
				items.Add("ndiscounttotal");
				items.Add("taxmoney");
				items.Add("ntaxmoney");
				items.Add("taxtotal");
				items.Add("ntaxtotal");
				items.Add("profit");

			}

            // Cost totals depend only on cost permission, whatever the bill type filter.
            if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
			{
				items.Add("costtotal", "****");
				items.Add("sumsharedtotal", "****");
			}
			else
			{
				items.Add("costtotal");
				items.Add("sumsharedtotal");
			}

	
			// Quantity, fee and preference sums are never masked.
			items.Add("mqty");
			items.Add("qty");
			items.Add("floatqty");
			items.Add("totalfee");
			items.Add("ntotalfee");
			items.Add("preferencemoney");
			items.Add("npreferencemoney");


			base.AddSummaryItems(items);
            // Custom-text summary items are added for every bill type filter except exactly "23".
            if (queryParams.BillType.AsEmptyIfNull() != "23")
			{
				base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
			}
		}

		/// <summary>
		/// True if any comma-separated token of target is a whole token of source. E.g. source
		/// "34,6,161" and target "6,11": "6" matches, giving true. An empty target splits to one
		/// empty token, which matches none of these lists, giving false.
		/// </summary>
		public bool IsContain(string source, string target)
		{
			var temp_array = target.Split(',');
			foreach (var item in temp_array)
			{
				if (source.Split(',').Contains(item))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores the argument as it is; no null check and no date normalization.
		/// </summary>
		public override void SetQueryParams(BusinessDailyPageParam argument)
		{
			this.queryParams = argument;
		}
		public override string reportName()
		{
			return "经营日报";
		}
	}
}
