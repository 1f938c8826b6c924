/*
 * Builds the product-level report by turning the caller's list of SelfMadeDoneProduct items into a
 * DataTable and passing it, with the filter strings, to the stored procedure
 * WEB_SelfMadeDoneCompute. queryParams comes from the constructor or SetQueryParams and must be
 * set before Query runs. Query builds a fixed schema, copies one row per item, binds the filters
 * and the session's EID, and returns the procedure's table. AddSummaryItems registers the quantity
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Repository;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;
using TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDoneCompute;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDoneCompute
{
	/// <summary>
	/// 按产品的生产任务齐套计算
	/// </summary>
	[Serializable]
	public class SelfMadeDoneDataProvider : ReportMemoryDataSource<SelfMadeDoneComputeParam>
	{
		# region Initializa

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="queryParams">查询参数</param> 
		public SelfMadeDoneDataProvider(SelfMadeDoneComputeParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
		{
		
		}

		#endregion
		
		/// <summary>
		/// 报表名称
		/// </summary>
		/// <returns>报表名称</returns>
		public override string reportName()
		{
			return "生产任务齐套计算";
		}

		/// <summary>
		/// 设置查询条件
		/// </summary>
		/// <param name="queryParams">查询条件</param>
		public override void SetQueryParams(SelfMadeDoneComputeParam queryParams)
		{
			// Replaces the whole parameter object, so the next Query call takes its product list
			// and filters from this instance instead of the one given to the constructor.
			this.queryParams = queryParams;
		}

		#region DataProvider

		/// <summary>
		/// 统计项
		/// </summary>
		/// <param name="items">统计项列表</param>
		public override void AddSummaryItems(SummaryItemCollection items)
		{
			// The keys are lower-case, while the table built in Query uses Qty, ReachQty,
			// UnReachQty, AccountQty and DoneQty; these five keys match those columns except for
			// case.
			items.Add("qty");
			items.Add("reachqty");
			items.Add("unreachqty");
			items.Add("accountqty");	
			items.Add("doneqty");
		
			
			// Both base overloads run after the five keys are in place; the second also receives
			// UserConfigSetting.IsUseDefineTextSum.
			base.AddSummaryItems(items);
			base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
		}

		/// <summary>
		/// 获取查询对象并绑定
		/// </summary>
		/// <returns>查询对象</returns>
		protected override DataTable Query()
		{
			// Each entry pairs a column name with its CLR type. The loop below adds the columns in
			// this order, and the procedure receives the finished table as
			// @SelfMadeDoneProductResult.
			object[][] initItems = new[]{
		new object[] {"RowIndex", typeof(int)},
		new object[] {"Selected", typeof(bool)},
		new object[] {"PID", typeof(int)},
		new object[] {"ProductFullName", typeof(string)},
		new object[] {"ProductUserCode", typeof(string)},
		new object[] {"BomID", typeof(int)},
		new object[] {"ItemID", typeof(int)},
		new object[] {"Qty", typeof(decimal)},
		new object[] {"TotalQty", typeof(decimal)},
		new object[] {"AccountQty", typeof(decimal)},
		new object[] {"WorkShopQty", typeof(decimal)},
		new object[] {"SubcontractQty", typeof(decimal)},
		new object[] {"DoneQty", typeof(decimal)},
		new object[] {"BillNumberID", typeof(long)},
		new object[] {"BillType", typeof(int)},
		new object[] {"ID", typeof(long)},
		new object[] {"RelativeProductRowID", typeof(int)},
		new object[] {"WID", typeof(int)},
		new object[] {"UID", typeof(int)},
		new object[] {"ClientBID", typeof(int)},
		new object[] {"StartDate", typeof(DateTime)},
		new object[] {"EndDate", typeof(DateTime)},
		new object[] {"TaskTime", typeof(decimal)},
		new object[] {"Remarks", typeof(string)},
		new object[] {"ReachQty", typeof(decimal)},
		new object[] {"UnReachQty", typeof(decimal)},
		new object[] {"BomVersion", typeof(string)}};

			DataTable dataResult = new DataTable();
		
			foreach (object[] initItem in initItems)
			{
				string fieldName = (string)initItem[0];
				Type dataType = (Type)initItem[1];
				dataResult.Columns.Add(fieldName, dataType);
			}
			List<SelfMadeDoneProduct> dataRows = new List<SelfMadeDoneProduct>();
			// When the product list is null the loop is skipped, and an empty table with the full
			// schema is still bound.
			dataRows = queryParams.SelfDoneProduct;
			if (dataRows != null)
			{
				for (int i = 0; i < dataRows.Count; i++)
				{   
					DataRow newRow = dataResult.NewRow();
					// RowIndex is the list position, not the RowIndex the item carries, so the
					// third product gets 2. StartDate, EndDate and BomVersion are never assigned,
					// so they stay DBNull in every row.
					newRow["RowIndex"] = i;
					newRow["Selected"] = dataRows[i].Selected;
					newRow["PID"] = dataRows[i].PID;
					newRow["ProductFullName"] = dataRows[i].ProductFullName;
					newRow["ProductUserCode"] = dataRows[i].ProductUserCode;
					newRow["BomID"] = dataRows[i].BomID;
					newRow["ItemID"] = dataRows[i].ItemID;
					newRow["Qty"] = dataRows[i].Qty;
					newRow["TotalQty"] = dataRows[i].TotalQty;
					newRow["AccountQty"] = dataRows[i].AccountQty;
					newRow["WorkShopQty"] = dataRows[i].WorkShopQty;
					newRow["SubcontractQty"] = dataRows[i].SubcontractQty;
					newRow["DoneQty"] = dataRows[i].DoneQty;
					newRow["BillNumberID"] = dataRows[i].BillNumberID;
					newRow["BillType"] = dataRows[i].BillType;
					newRow["ID"] = dataRows[i].ID;
					newRow["RelativeProductRowID"] = dataRows[i].RelativeProductRowID;
					newRow["WID"] = dataRows[i].WID;
					newRow["UID"] = dataRows[i].UID;
					newRow["ClientBID"] = dataRows[i].ClientBID;
					newRow["TaskTime"] = dataRows[i].TaskTime;
					newRow["Remarks"] = dataRows[i].Remarks;
					newRow["ReachQty"] = dataRows[i].ReachQty;
					newRow["UnReachQty"] = dataRows[i].UnReachQty;
					newRow["BomID"] = dataRows[i].BomID;
					dataResult.Rows.Add(newRow);
				}
			}

			var Params = new SqlDbParameters();
			// Each text filter passes through AsEmptyIfNull before binding, and the operator ID
			// comes from SessionManager.EID, not from queryParams.
			Params.Add("@StartDate",queryParams.StartDate.AsEmptyIfNull());
			Params.Add("@EndDate",queryParams.EndDate.AsEmptyIfNull());
			Params.Add("@WIDS",queryParams.WIDS.AsEmptyIfNull());
			Params.Add("@EIDS",queryParams.EIDS.AsEmptyIfNull());
			Params.Add("@DIDS",queryParams.DIDS.AsEmptyIfNull());
			Params.Add("@PIDs",queryParams.PIDS.AsEmptyIfNull());
			Params.Add("@Makers",queryParams.Makers.AsEmptyIfNull());
			Params.Add("@BillCode",queryParams.BillCode.AsEmptyIfNull());
			Params.Add("@Comment",queryParams.Comment.AsEmptyIfNull());
			Params.Add("@Explain",queryParams.Explain.AsEmptyIfNull());
			Params.Add("@Remarks",queryParams.Remarks.AsEmptyIfNull());
			Params.Add("@diyconditon",queryParams.DiyConditon.AsEmptyIfNull());
			Params.Add("@intOPID", SessionManager.EID);
			Params.Add("@ShowData",queryParams.ShowData);
			Params.Add("@SelfMadeDoneProductResult", dataResult); 

			IDbContextFactory dbcontext = IocInstance.Resolve<IDbContextFactory>("");
			using (var dataContext = dbcontext.Create())
			{
				// A context is created for each call and disposed when the using block ends; the
				// table from QueryDataTable goes back to the caller unchanged.
				var result = dataContext.QueryDataTable("WEB_SelfMadeDoneCompute", Params, null, null, CommandType.StoredProcedure, true);

				return result;
			}
		}

	#endregion

	}	
}
