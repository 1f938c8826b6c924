/*
 * Drives the self-made task dispatch selector. The controller fills the page context with a detail
 * data source, a task-state dropdown, date and configuration flags, and an index data source. Each
 * of the two providers turns a SelectSelfMadeTaskBillPageParams into a stored-procedure call. The
 * index provider is built from a new parameter object that carries only the dates, bill type, SID,
 * WIDs and task status "1". The detail provider works on the controller's pageParams and
 * afterwards takes selected fields from each new argument. Both providers take their report name
 * from the bill type.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTaskDispatchBill
{
	public class SelectSelfMadeTaskDispatchBill:SelectBillBaseController<SelectSelfMadeTaskBillPageParams>
	{
		public override void Initialize()
		{
			// The base initialization runs first. The DataSource step below reads StartDate and
			// EndDate back out of Context and expects the entries that InitializeContext adds to
			// be present.
			base.Initialize();
            this.Context["DetailDataSource"] = new SelectSelfMadeDetailPQBillDetailDataProvider(pageParams);

            var tasklist = TaskStateListItems();
            this.Context["TaskState"] = tasklist.Items;
            this.Context["TaskStateValue"] = tasklist.DefaultValue;

            // Concatenating the BillType enum appends its string form (the member name when the
            // value is defined), so each bill type produces its own value under this key.
            this.Context["SelectSelfMadeTaskDispatchBill"] = "SelectSelfMadeTaskDispatchBill" + pageParams.BillType;
            // The index source starts with TaskStatus "1", the value of the first dropdown item
            // and the only item added with true as its third argument. IsQuery is true, so the
            // first load queries the database. The filters not set here stay null in the new
            // object.
            this.Context["DataSource"] = new SelectSelfMadeTaskDispatchBillIndexProvider(new SelectSelfMadeTaskBillPageParams
                                                {
                                                    StartDate = Context["StartDate"].ToString(),
                                                    EndDate = Context["EndDate"].ToString(),
                                                    BillType = pageParams.BillType,
                                                    SID = pageParams.SID,
                                                    WIDs = pageParams.WIDs,
                                                    TaskStatus="1",
                                                    IsQuery = true
                                                });
        }

        /// <summary>
        /// 是否允许按日期做数量档
        /// </summary>
        /// <returns></returns>
        public bool AllowDateGoodsnumberCosting()
        {
            // Returns true for Costing values 0, 2, 3 and 4. For 1 or any other value it returns
            // false, which turns off the goods-number, produce-date and valid-date flags in
            // InitializeContext.
            return UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4;
        }
		protected override void InitializeContext(InitializeContextList item)
		{
			item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
			item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
			item.AddContext("StypeVisible",UserConfigSetting.IfSType,false);
			item.AddContext("BillType", (int)pageParams.BillType, false);
			item.AddContext("IsFreeItem",UserConfigSetting.IsFreeItem, false);
			// Each flag needs both the user setting and the costing check; for example, with
			// IfUseGoodsNumber on and Costing 1, the page receives false.
			item.AddContext("IfUseGoodsNumber",UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting(), false);
			item.AddContext("IfUseProduceDate", UserConfigSetting.IfUseProduceDate && AllowDateGoodsnumberCosting(), false);
			item.AddContext("IfUseValidDate", UserConfigSetting.IfUseValidDate && AllowDateGoodsnumberCosting(), false);
		}

        /// <summary>
        /// 加载显示数据
        /// </summary>
        /// <returns></returns>
        protected virtual DropDownItemsModel TaskStateListItems()
        {
            DropDownItemsModel drop = new DropDownItemsModel();
            // The values 1 to 4 are the task states the page filters by, and item 1 differs from
            // the others by carrying true in the third argument.
            drop.AddItem(1, "未完成送检", true, true); 
            drop.AddItem(2, "未引用送检", false,true);
            drop.AddItem(3, "已引用未完成送检", false,true);
            drop.AddItem(4, "已完成送检", false, true); 
            return drop;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

	[Serializable]
	public class SelectSelfMadeTaskDispatchBillIndexProvider : ReportMemoryDataSource<SelectSelfMadeTaskBillPageParams>
	{
		public SelectSelfMadeTaskDispatchBillIndexProvider(SelectSelfMadeTaskBillPageParams argument)
			: base(ConnectionUtils.GetSessionConnectionString, argument, false)
		{
		}

		public override void SetQueryParams(SelectSelfMadeTaskBillPageParams argument)
		{
			queryParams = argument;
		}
		protected override DataTable Query()
		{
			// A false IsQuery returns an empty table and makes no database call.
			if (!queryParams.IsQuery)
			{
				return new DataTable();
			}

			SqlDbParameters parms = new SqlDbParameters();
			parms.Add("@OperatorId", queryParams.OperatorId);
			parms.Add("@BillType", (int)queryParams.BillType);
			parms.Add("@StartDate", queryParams.StartDate);
			parms.Add("@EndDate", queryParams.EndDate);
			parms.Add("@SID", queryParams.SID);
			// The optional ID lists and text filters pass through AsEmptyIfNull before they are
			// sent.
			parms.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
			parms.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            parms.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
			parms.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
			parms.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
			parms.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
			parms.Add("@WIDs", queryParams.WIDs);
			parms.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());

			parms.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
			parms.Add("@TaskStatus", queryParams.TaskStatus.AsEmptyIfNull());
			parms.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

			DataTable result = new DataTable();
			using (var dbContext = DbContextFactory.Create())
			{
				result = dbContext.QueryDataTable("Web_SelectSelfMadeTaskDispatchBillIndex_PQ", parms, null, null, CommandType.StoredProcedure);
			}
			return result;
		}

		public override string reportName()
		{
			// The report name is the bill type's integer value as text; for example, a bill type
			// whose value is 701 yields "701", so one provider covers every bill type the selector
			// is opened with.
			return ((int)queryParams.BillType).ToString();
		}

		public override string GetReportType()
		{
			return "bill";
		}

		public override int GetType()
		{
			return 1;
		}
	}

	[Serializable]
	public class SelectSelfMadeDetailPQBillDetailDataProvider : ReportMemoryDataSource<SelectSelfMadeTaskBillPageParams>
	{
		public SelectSelfMadeDetailPQBillDetailDataProvider(SelectSelfMadeTaskBillPageParams queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
		{
		}

		protected override DataTable Query()
		{
			DataTable result = new DataTable();

			SqlDbParameters parms = new SqlDbParameters();
			parms.Add("@Billnumberid", queryParams.Billnumberids);
			parms.Add("@BillType", queryParams.BillType);
			parms.Add("@status", queryParams.Status.AsEmptyIfNull());
			parms.Add("@PIDS", queryParams.ProductPIDs.AsEmptyIfNull());
			parms.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
			// The operator comes from the session here, not from the parameter object's
			// OperatorId.
			parms.Add("@OperatorId", SessionManager.EID);
			// A fixed sort text is sent as the @OrderBy value: BillDate descending, then
			// a.BillCode.
			parms.Add("@OrderBy", "BillDate DESC, a.BillCode");

			using (var dbContext = DbContextFactory.Create())
			{
				result = dbContext.QueryDataTable("Web_QueryBill_SelfMadeTaskDispatch_PQSend", parms, null, null, CommandType.StoredProcedure);
			}
			return result;
		}

		public override void SetQueryParams(SelectSelfMadeTaskBillPageParams queryParams)
		{
			// Copies only these twelve fields into the existing parameter object instead of
			// replacing it, so SID, WIDs, OperatorId, IsQuery, TaskStatus, DiyConditon and the
			// remaining fields keep their earlier values.
			this.queryParams.BillType = queryParams.BillType;
			this.queryParams.DIDs = queryParams.DIDs;
			this.queryParams.EIDs = queryParams.EIDs;
			this.queryParams.StartDate = queryParams.StartDate;
			this.queryParams.EndDate = queryParams.EndDate;
			this.queryParams.BillCode = queryParams.BillCode;
			this.queryParams.Status = queryParams.Status;
			this.queryParams.Explain = queryParams.Explain;
			this.queryParams.Comment = queryParams.Comment;
			this.queryParams.Remarks = queryParams.Remarks;
			this.queryParams.ProductPIDs = queryParams.ProductPIDs;
			this.queryParams.Billnumberids = queryParams.Billnumberids;
		}

		public override string reportName()
		{
			// Like the index provider, the report name follows the numeric bill type rather than a
			// fixed code.
			return ((int)queryParams.BillType).ToString();
		}

		public override string GetReportType()
		{
			return "bill";
		}

		public override int GetType()
		{
			// Returns 2, where the index provider returns 1.
			return 2;
		}
	}

}
