/*
 * Runs a paged sales statistics report through the Web_StatTypeDetailQuery stored procedure. Query
 * sends the filters from StatTypeDetailBasePagaParams, the page number and the page size, and
 * declares output parameters for totals. After execution it copies those outputs into sumData and
 * returns the first result table. DoSum, AddSummaryItems and ExpandColumns all read sumData
 * afterwards, so their results depend on a Query having run first. reportName picks the report
 * title from InputType.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Sale.StatTypeDetailBase
{
	[Serializable]
	public class StatTypeDetailBaseDataProvider : ReportSpDataSource<StatTypeDetailBasePagaParams>, IPagerDataColumnExpands
	{
		public StatTypeDetailBaseDataProvider(StatTypeDetailBasePagaParams param)
			: base(ConnectionUtils.GetSessionConnectionString, param, true)
		{
			IsFirstSkipQuery = false;
		}

		public override void SetQueryParams(StatTypeDetailBasePagaParams argument)
		{
			queryParams = argument;
		}

		protected override System.Data.DataTable Query(int first, int count)
		{
			SqlDbParameters sqlDbParameters = new SqlDbParameters();
			sqlDbParameters.Add("@chvOperatorID", SessionManager.EID);

			sqlDbParameters.Add("@startdate", queryParams.StartDate);
			sqlDbParameters.Add("@enddate", queryParams.EndDate);
			sqlDbParameters.Add("@parid", queryParams.Parid);
			sqlDbParameters.Add("@pid", queryParams.Pid);
			sqlDbParameters.Add("@bid", queryParams.Bid);
			sqlDbParameters.Add("@dealbid", queryParams.Dealbid);
			sqlDbParameters.Add("@eid", queryParams.Eid);
			sqlDbParameters.Add("@kid", queryParams.Kid);
			sqlDbParameters.Add("@inputType", queryParams.InputType);
			sqlDbParameters.Add("@makercode", queryParams.MakerCode);
			sqlDbParameters.Add("@makername", queryParams.MakerName);
			sqlDbParameters.Add("@chkred", queryParams.ChkRed);
			sqlDbParameters.Add("@billtype", queryParams.Billtype);
			sqlDbParameters.Add("@did", queryParams.Did);
			sqlDbParameters.Add("@arid", queryParams.ARID);
			sqlDbParameters.Add("@sid", queryParams.Sid);
			sqlDbParameters.Add("@explain", queryParams.Explain);
			sqlDbParameters.Add("@comment", queryParams.Comment);
			sqlDbParameters.Add("@pcid", queryParams.Pcid);
			sqlDbParameters.Add("@ispass", queryParams.IsPass);
			sqlDbParameters.Add("@isdraft", queryParams.IsDraft);
			sqlDbParameters.Add("@brandid", queryParams.BrandId);
            sqlDbParameters.Add("@createStarteDate", queryParams.CreateStartDate);
            // The end date is moved one day forward, so a date-only value reaches through the
            // whole chosen day. A null value stays null.
            sqlDbParameters.Add("@createEndDate", queryParams.CreateEndDate == null ? (DateTime?)null : queryParams.CreateEndDate.Value.AddDays(1));
            sqlDbParameters.Add("@createBStarteDate", queryParams.CreateBStartDate);
            sqlDbParameters.Add("@createBEndDate", queryParams.CreateBEndDate == null ? (DateTime?)null : queryParams.CreateBEndDate.Value.AddDays(1));
            sqlDbParameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
			sqlDbParameters.Add("@searchType", queryParams.searchType);
			sqlDbParameters.Add("@StockTypeIds", queryParams.StockTypeIds);

			#region 总计统计字段

			// A page size of zero is raised to 1 so the page-number division below cannot divide
			// by zero.
			if (count == 0)
			{
				count = 1;
			}
			// The page number is 1-based and derived from the 0-based first row. For example,
			// first 20 with count 10 gives 21/10 = 2.1, which rounds up to page 3, and first 0
			// gives page 1.
			sqlDbParameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
			sqlDbParameters.Add("@intPageSize", count);
			// The output parameters below start at 0 or an empty string and are filled by the
			// procedure. They can only be read with Get after the procedure has executed.
			sqlDbParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output, null, null, null);
			sqlDbParameters.Add("@qty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@munitqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@nqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@total", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@ntotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@discounttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@ndiscounttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@taxtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@ntaxtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@discountge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@ndiscountge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@taxge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@ntaxge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@costtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@maoli", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
			sqlDbParameters.Add("@feecolums", "", System.Data.DbType.String, System.Data.ParameterDirection.Output, null, null, null);
			sqlDbParameters.Add("@sumtotalstr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output, null, null, null);
            sqlDbParameters.Add("@sumnamestr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output, null, null, null);

            #endregion 总计统计字段

			System.Data.DataTable[] dataTable;
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				// The procedure returns several tables: index 0 holds the report rows and index 1
				// feeds SumDataAdd.
				dataTable = dbContext.ExecuteProcedureEx("Web_StatTypeDetailQuery", sqlDbParameters);
			}
			System.Data.DataTable item = dataTable[0];
			System.Data.DataTable table = dataTable[1];
			// sumData is cleared on every query so totals from an earlier page or filter never
			// linger. When no rows come back it stays empty, which sends AddSummaryItems to its
			// all-zero branch and makes DoSum report zero items.
			sumData.Clear();
			if (item.Rows.Count > 0)
			{
				#region 取汇总字段值(一定放置于存储过程执行之后)

				sumData.Add("RowCount", sqlDbParameters.Get<int>("@intRowCount"));
				sumData.Add("qty", sqlDbParameters.Get<Decimal>("@qty"));
				sumData.Add("munitqty", sqlDbParameters.Get<Decimal>("@munitqty"));
				sumData.Add("nqty", sqlDbParameters.Get<Decimal>("@nqty"));
				sumData.Add("total", sqlDbParameters.Get<Decimal>("@total"));
				sumData.Add("ntotal", sqlDbParameters.Get<Decimal>("@ntotal"));
				sumData.Add("discounttotal", sqlDbParameters.Get<Decimal>("@discounttotal"));
				sumData.Add("ndiscounttotal", sqlDbParameters.Get<Decimal>("@ndiscounttotal"));
				sumData.Add("taxtotal", sqlDbParameters.Get<Decimal>("@taxtotal"));
				sumData.Add("ntaxtotal", sqlDbParameters.Get<Decimal>("@ntaxtotal"));
				sumData.Add("discountge", sqlDbParameters.Get<Decimal>("@discountge"));
				sumData.Add("ndiscountge", sqlDbParameters.Get<Decimal>("@ndiscountge"));
				sumData.Add("taxge", sqlDbParameters.Get<Decimal>("@taxge"));
				sumData.Add("ntaxge", sqlDbParameters.Get<Decimal>("@ntaxge"));
				sumData.Add("costtotal", sqlDbParameters.Get<Decimal>("@costtotal"));
				sumData.Add("maoli", sqlDbParameters.Get<Decimal>("@maoli"));
				sumData.Add("feecolums", sqlDbParameters.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", sqlDbParameters.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", sqlDbParameters.Get<string>("@sumnamestr"));

                // Adds further sums taken from the second result table on top of the procedure's
                // output totals.
                SumDataAdd(sumData, table, true, true, UserConfigSetting.IsUseDefineTextSum);
				#endregion

			}

			// The item count is set from the procedure's row count even when the returned table is
			// empty.
			SetItemCount(sqlDbParameters.Get<int>("@intRowCount"));

			return item;
		}

		protected override IHashObject DoSum(out int itemCount)
		{
			// RowCount is absent when the last query returned no rows, and the default 0 is used
			// then.
			itemCount = sumData.GetValue("RowCount", 0);
			return sumData;
		}

        /// <summary>
        /// Fills the summary row from sumData. With data, it emits the fixed totals, then one item
        /// per dynamic name in sumnamestr paired by position with sumtotalstr, plus their sum.
        /// Without data, it emits zero for each fixed key.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
	    {
	        if (sumData.Count > 0)
	        {
	            #region 取汇总字段值(一定放置于存储过程执行之后)

	            items.Add("qty", sumData["qty"]);
	            items.Add("munitqty", sumData["munitqty"]);
	            items.Add("nqty", sumData["nqty"]);
	            items.Add("total", sumData["total"]);
	            items.Add("ntotal", sumData["ntotal"]);
	            items.Add("discounttotal", sumData["discounttotal"]);
	            items.Add("ndiscounttotal", sumData["ndiscounttotal"]);
	            items.Add("taxtotal", sumData["taxtotal"]);
	            items.Add("ntaxtotal", sumData["ntaxtotal"]);
	            items.Add("discountge", sumData["discountge"]);
	            items.Add("ndiscountge", sumData["ndiscountge"]);
	            items.Add("taxge", sumData["taxge"]);
	            items.Add("ntaxge", sumData["ntaxge"]);
	            items.Add("costtotal", sumData["costtotal"]);
	            items.Add("maoli", sumData["maoli"]);

                // An empty sumnamestr splits into a single empty string, so the check below skips
                // the dynamic items.
                var fields = sumData.GetValue("sumnamestr", "").Split(',');

                if (fields.Any(a => a != ""))
                {
                    var values = sumData.GetValue("sumtotalstr", "").Split(',');

                    // Each name is paired with the value at the same position in the comma list,
                    // so the two output strings must list their entries in the same order.
                    for( var i=0;i<fields.Length; i++){
                        items.Add(fields[i], values[i]);
                    }

                    if (values.Length > 0)
                    {
                        // The dynamic values are parsed and summed into one extra item. For
                        // example, "10,2.5" adds 12.5.
                        items.Add("费用合计", values.Sum(a => decimal.Parse(a)));

                    }
                }

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);

	            #endregion
	        }
	        else
	        {
	            items.Add("qty", 0);
	            items.Add("munitqty", 0);
	            items.Add("nqty", 0);
	            items.Add("total", 0);
	            items.Add("ntotal", 0);
	            items.Add("discounttotal", 0);
	            items.Add("ndiscounttotal", 0);
	            items.Add("taxtotal", 0);
	            items.Add("ntaxtotal", 0);
	            items.Add("discountge", 0);
	            items.Add("ndiscountge", 0);
	            items.Add("taxge", 0);
	            items.Add("ntaxge", 0);
	            items.Add("costtotal", 0);
	            items.Add("maoli", 0);
            }

        }

		/// <summary>
		/// Adds one column-expansion entry, then labels every entry in the list "Customer" and
		/// appends each fee column from the procedure's feecolums output as a caption. The same
		/// name, lowercased, is appended as the data field, so "Freight" becomes caption "Freight"
		/// with field "freight".
		/// </summary>
		public void ExpandColumns(ColumnExpandInfoList list)
		{
			var fields = sumData.GetValue("feecolums", "").Split(',');

            // If any entry is empty, the whole list is dropped. This means an empty string, or a
            // list such as "a,,b", adds no columns at all.
            if(fields.Any(a=>a=="")){
                fields = new string[] { };
            }

			list.Add(new ColumnExpandInfo());

			foreach (var item in list)
			{
				item.Name = "Customer";
				foreach (var field in fields)
				{
					item.Captions.Add(field);
					item.DataFields.Add(field.ToLower());
				}
			}
		}

		#region 替换报表标题名称
		/// <summary>
		/// Maps the InputType code to a report title. A code not listed here, or a null one, yields
		/// an empty string.
		/// </summary>
		public override string reportName()
		{
			var OrderBy = "";

			switch (queryParams.InputType)
			{
				case "B":
					OrderBy = "客户销售统计";
					break;
				case "P":
					OrderBy = "商品销售统计";
					break;
				case "K":
					OrderBy = "仓库销售统计明细表";
					break;
				case "S":
					OrderBy = "业务员销售统计明细表";
					break;
				case "E":
					OrderBy = "职员销售统计";
					break;
				case "BR":
					OrderBy = "业务员统计明细表";
					break;
				case "D":
					OrderBy = "部门销售统计明细表";
					break;
				case "A":
					OrderBy = "地区销售统计明细表";
					break;
			}

			return OrderBy;
		}
		#endregion

	}

	/// <summary>
	/// Holds the filter values for the statistics query. Most id filters default to an empty string
	/// and IsPass defaults to 1. StartDate and EndDate are plain strings that are passed to the
	/// procedure unchanged.
	/// </summary>
	[Serializable]
	public class StatTypeDetailBasePagaParams : PageBaseParams
	{

		public string InputType { set; get; }

		public string StartDate { get; set; }

		public string EndDate { get; set; }

		public string Parid { get; set; }

		public string Pid { get; set; } = "";

		public string Bid { get; set; } = "";

		public string Dealbid { get; set; } = "";

		public string Eid { get; set; } = "";

		public string Kid { get; set; } = "";

		public string MakerCode { get; set; }

		public string MakerName { get; set; }

		public int ChkRed { get; set; }

		public string Billtype { get; set; } = "";

		public string Did { get; set; } = "";

		public string ARID { get; set; } = "";

		public string Sid { get; set; } = "";

		public string Explain { get; set; } = "";

		public string Comment { get; set; } = "";

		public string Pcid { get; set; } = "";

		public int IsPass { get; set; } = 1;

		public int Ptypeproperty { get; set; }

		public int IsDraft { get; set; }

		/// <summary>
		/// The end values of both creation-date ranges are shifted one day forward by Query before
		/// they are sent.
		/// </summary>
		public DateTime? CreateStartDate { set; get; }

		public DateTime? CreateEndDate { set; get; }

        public DateTime? CreateBStartDate { set; get; }

        public DateTime? CreateBEndDate { set; get; }

        public string BrandId { get; set; } = "";

		/// <summary>
		/// 查询方式
		/// </summary>
		public int searchType { get; set; }

		public string StockTypeIds { get; set; }
	}
}
