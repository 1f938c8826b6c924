/*
 * Builds the material-level form of the same report. It turns both the product list and the
 * material list in SelfMadeDoneMaterialComputeParam into DataTables and passes them, with the
 * filter strings, to the stored procedure WEB_SelfMadeDoneMaterialCompute. queryParams comes from
 * the constructor or SetQueryParams and must hold the lists before Query runs; a null list yields
 * an empty table that keeps its full schema. The product table has the same columns as in
 * SelfMadeDoneDataProvider but keeps each item's own RowIndex, while material rows are numbered by
 * list position. AddSummaryItems registers the material quantity keys.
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
	/// 按物料的生产任务齐套计算
	/// </summary>
	[Serializable]
	public class SelfMadeDoneMaterialDataProvider : ReportMemoryDataSource<SelfMadeDoneMaterialComputeParam>
	{

		#region Initializa

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="queryParams">查询参数</param> 
		public SelfMadeDoneMaterialDataProvider(SelfMadeDoneMaterialComputeParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
		{
		
		}

		#endregion
		
		/// <summary>
		/// 报表名称
		/// </summary>
		/// <returns>报表名称</returns>
		public override string reportName()
		{
			// Returns the same title string as SelfMadeDoneDataProvider.reportName, so the product
			// and material reports show one name.
			return "生产任务齐套计算";
		}
		/// <summary>
		/// 设置查询条件
		/// </summary>
		/// <param name="queryParams">查询条件</param>
		public override void SetQueryParams(SelfMadeDoneMaterialComputeParam queryParams)
		{
			// Replaces the whole parameter object; Query reads both lists and every filter from
			// whichever instance was set last.
			this.queryParams = queryParams;
		}

		#region DataProvider

	    /// <summary>
		/// 统计项
		/// </summary>
		/// <param name="items">统计项列表</param>
		public override void AddSummaryItems(SummaryItemCollection items)
		{
			// The keys are lower-case. mqty, reachqty, unreachqty and useqty match the material
			// table's MQty, ReachQty, UnReachQty and UseQty columns except for case. Unlike the
			// product report, no qty, accountqty or doneqty key is added.
			items.Add("mqty");
			items.Add("reachqty");
			items.Add("unreachqty");
			items.Add("useqty");
		
			
			// Both base overloads run after the four keys are added; the second also receives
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
			// These are the same column names, types and order as the product table in
			// SelfMadeDoneDataProvider, so a product list shaped for that report fits here
			// unchanged.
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
		
			DataTable appTablePro = new DataTable();
		
			foreach (object[] initItem in initItems)
			{
				string fieldName = (string)initItem[0];
				Type dataType = (Type)initItem[1];
				appTablePro.Columns.Add(fieldName, dataType);
			}
			
			List<SelfMadeDoneProduct> dataproRows = new List<SelfMadeDoneProduct>();
			// When the product list is null the loop is skipped, and the table is still bound with
			// its schema and no rows.
			dataproRows = queryParams.SelfDoneProduct;
			if (dataproRows != null)
			{
				for (int i = 0; i < dataproRows.Count; i++)
				{   
					DataRow newRow = appTablePro.NewRow();
					// RowIndex is copied from the item, not taken from the loop counter. Items at
					// list positions 0 and 1 that carry RowIndex 3 and 7 are sent as 3 and 7.
					// StartDate, EndDate and BomVersion are never assigned and stay DBNull.
					newRow["RowIndex"] = dataproRows[i].RowIndex;
					newRow["Selected"] = dataproRows[i].Selected;
					newRow["PID"] = dataproRows[i].PID;
					newRow["ProductFullName"] = dataproRows[i].ProductFullName;
					newRow["ProductUserCode"] = dataproRows[i].ProductUserCode;
					newRow["BomID"] = dataproRows[i].BomID;
					newRow["ItemID"] = dataproRows[i].ItemID;
					newRow["Qty"] = dataproRows[i].Qty;
					newRow["TotalQty"] = dataproRows[i].TotalQty;
					newRow["AccountQty"] = dataproRows[i].AccountQty;
					newRow["WorkShopQty"] = dataproRows[i].WorkShopQty;
					newRow["SubcontractQty"] = dataproRows[i].SubcontractQty;
					newRow["DoneQty"] = dataproRows[i].DoneQty;
					newRow["BillNumberID"] = dataproRows[i].BillNumberID;
					newRow["BillType"] = dataproRows[i].BillType;
					newRow["ID"] = dataproRows[i].ID;
					newRow["RelativeProductRowID"] = dataproRows[i].RelativeProductRowID;
					newRow["WID"] = dataproRows[i].WID;
					newRow["UID"] = dataproRows[i].UID;
					newRow["ClientBID"] = dataproRows[i].ClientBID;
					newRow["TaskTime"] = dataproRows[i].TaskTime;
					newRow["Remarks"] = dataproRows[i].Remarks;
					newRow["ReachQty"] = dataproRows[i].ReachQty;
					newRow["UnReachQty"] = dataproRows[i].UnReachQty;
					newRow["BomID"] = dataproRows[i].BomID;
					appTablePro.Rows.Add(newRow);
				}
			}

		// Column layout for the material rows. The procedure receives this table as
		// @SelfMadeDoneMaterailResult, so the names, types and order here set what it gets.
		object[][] initDatas = new[]{
		new object[] {"ShowOrder", typeof(int)},
		new object[] {"ID", typeof(int)},
		new object[] {"PID", typeof(int)},
		new object[] {"ProductPID", typeof(int)},
		new object[] {"ProductBomID", typeof(int)},
		new object[] {"ProductItemID", typeof(int)},
		new object[] {"BomID", typeof(int)},
		new object[] {"ItemID", typeof(int)},
		new object[] {"IniTotalQty", typeof(decimal)},
		new object[] {"TotalQty", typeof(decimal)},
		new object[] {"AccountQty", typeof(decimal)},
		new object[] {"WorkShopQty", typeof(decimal)},
		new object[] {"SubcontractQty", typeof(decimal)},
		new object[] {"RequiredQty", typeof(decimal)},
		new object[] {"DoneQty", typeof(decimal)},
		new object[] {"ProductQty", typeof(decimal)},
		new object[] {"ProductDoneQty", typeof(decimal)},
		new object[] {"UsedQty", typeof(decimal)},
		new object[] {"RemainedQty", typeof(decimal)},
		new object[] {"Level", typeof(int)},
		new object[] {"ProductBomVersion", typeof(string)},
		new object[] {"Qty", typeof(decimal)},
		new object[] {"LossRate", typeof(decimal)},
		new object[] {"Remarks", typeof(string)},
		new object[] {"BillNumberID", typeof(long)},
		new object[] {"BillType", typeof(int)},
		new object[] {"RelativeProductRowID", typeof(int)},
		new object[] {"WID", typeof(int)},
		new object[] {"UID", typeof(int)},
		new object[] {"MQty", typeof(decimal)},
		new object[] {"ReachQty", typeof(decimal)},
		new object[] {"UnReachQty", typeof(decimal)},
		new object[] {"UseQty", typeof(decimal)},
		new object[] {"MUID", typeof(int)},
		new object[] {"ProductFullName", typeof(string)},
		new object[] {"ProductUserCode", typeof(string)},
		new object[] {"MaterialFullName", typeof(string)},
		new object[] {"MaterialUserCode", typeof(string)},
		new object[] {"IFullName", typeof(string)},
		new object[] {"ItemTypeID", typeof(int)},
		new object[] {"CreateQty", typeof(decimal)}};
			DataTable appTableMaterial = new DataTable();
		
			foreach (object[] initData in initDatas)
			{
				string fieldName = (string)initData[0];
				Type dataType = (Type)initData[1];
				appTableMaterial.Columns.Add(fieldName, dataType);
			}

			List<SelfMadeDoneMaterial> datamatRows = new List<SelfMadeDoneMaterial>();
			// The material list comes straight from the parameter object; when it is null,
			// appTableMaterial stays empty but is still bound.
			datamatRows = queryParams.SelfDoneMaterial;
			if (datamatRows != null)
			{
				for (int i = 0; i < datamatRows.Count; i++)
				{   
					DataRow newRow = appTableMaterial.NewRow();
					// ShowOrder is the material's list position, so the fifth material gets 4 and
					// the rows keep the caller's order. ID is typed int in this table, while the
					// product table's ID is long. RemainedQty is never assigned and stays DBNull.
					newRow["ShowOrder"] = i;

					newRow["PID"] = datamatRows[i].PID;
					newRow["ProductFullName"] = datamatRows[i].ProductFullName;
					newRow["ProductUserCode"] = datamatRows[i].ProductUserCode;
					newRow["MaterialFullName"] = datamatRows[i].MaterialFullName;
					newRow["MaterialUserCode"] = datamatRows[i].MaterialUserCode;
					newRow["BomID"] = datamatRows[i].BomID;
					newRow["ItemID"] = datamatRows[i].ItemID;
					newRow["IFullName"] = datamatRows[i].IFullName;
					newRow["ItemTypeID"] = datamatRows[i].ItemTypeID;
					newRow["Qty"] = datamatRows[i].Qty;
					newRow["IniTotalQty"] = datamatRows[i].IniTotalQty;
					newRow["TotalQty"] = datamatRows[i].TotalQty;
					newRow["AccountQty"] = datamatRows[i].AccountQty;
					newRow["WorkShopQty"] = datamatRows[i].WorkShopQty;
					newRow["SubcontractQty"] = datamatRows[i].SubcontractQty;
					newRow["DoneQty"] = datamatRows[i].DoneQty;
					newRow["MQty"] = datamatRows[i].MQty;
					newRow["RequiredQty"] = datamatRows[i].RequiredQty;
					newRow["ProductQty"] = datamatRows[i].ProductQty;
					newRow["ProductDoneQty"] = datamatRows[i].ProductDoneQty;
					newRow["UsedQty"] = datamatRows[i].UsedQty;
					newRow["ReachQty"] = datamatRows[i].ReachQty;
					newRow["UnReachQty"] = datamatRows[i].UnReachQty;
					newRow["UseQty"] = datamatRows[i].UseQty;
					newRow["BillNumberID"] = datamatRows[i].BillNumberID;
					newRow["BillType"] = datamatRows[i].BillType;
					newRow["RelativeProductRowID"] = datamatRows[i].RelativeProductRowID;
					newRow["Remarks"] = datamatRows[i].Remarks;
					newRow["ID"] = datamatRows[i].ID;
					newRow["WID"] = datamatRows[i].WID;
					newRow["UID"] = datamatRows[i].UID;
					newRow["LossRate"] = datamatRows[i].LossRate;
					newRow["ProductPID"] = datamatRows[i].ProductPID;
					newRow["ProductBomID"] = datamatRows[i].ProductBomID;
					newRow["ProductItemID"] = datamatRows[i].ProductItemID;
					newRow["Level"] = datamatRows[i].Level;
					newRow["ProductBomVersion"] = datamatRows[i].ProductBomVersion;
					newRow["MUID"] = datamatRows[i].MUID;
					newRow["CreateQty"] = datamatRows[i].CreateQty;
					appTableMaterial.Rows.Add(newRow);
				}
			}
			
			
			var param = new SqlDbParameters();
			// Each text filter passes through AsEmptyIfNull before binding; ShowData and the
			// session's EID are bound as they are.
			param.Add("@StartDate",queryParams.StartDate.AsEmptyIfNull());
			param.Add("@EndDate",queryParams.EndDate.AsEmptyIfNull());
			param.Add("@WIDS",queryParams.WIDS.AsEmptyIfNull());
			param.Add("@EIDS",queryParams.EIDS.AsEmptyIfNull());
			param.Add("@DIDS",queryParams.DIDS.AsEmptyIfNull());
			param.Add("@PIDs",queryParams.PIDS.AsEmptyIfNull());
			param.Add("@Makers",queryParams.Makers.AsEmptyIfNull());
			param.Add("@BillCode",queryParams.BillCode.AsEmptyIfNull());
			param.Add("@Comment",queryParams.Comment.AsEmptyIfNull());
			param.Add("@Explain",queryParams.Explain.AsEmptyIfNull());
			param.Add("@Remarks",queryParams.Remarks.AsEmptyIfNull());
			param.Add("@diyconditon",queryParams.DiyConditon.AsEmptyIfNull());
			param.Add("@ShowData",queryParams.ShowData);
			param.Add("@intOPID",SessionManager.EID);
			// Both in-memory tables are bound next to the scalar filters. The product table uses
			// the same parameter name as in SelfMadeDoneDataProvider.
			param.Add("@SelfMadeDoneProductResult", appTablePro);
			param.Add("@SelfMadeDoneMaterailResult",appTableMaterial);
			param.Add("@intOPID", SessionManager.EID);

			// The factory is resolved from IocInstance on each call, and the context it creates is
			// disposed when the using block ends.
			IDbContextFactory dbcontext = IocInstance.Resolve<IDbContextFactory>("");
			using (var dataContext = dbcontext.Create())
			{
				// Runs as a stored procedure, and the table QueryDataTable returns goes back to
				// the caller with no further shaping.
				var result = dataContext.QueryDataTable("WEB_SelfMadeDoneMaterialCompute", param, null, null, CommandType.StoredProcedure, true);

				
				return result;
			}
		}
		
		#endregion
		
		
	}

}
