/*
 * Sets up a selector page that lists subcontract task bills filtered by inspection-submission
 * status, backed by SelectSubcontractTaskBillIndexProvider. InitializeContext adds the date range
 * and the batch and date flags. Initialize then builds a detail provider straight from the
 * incoming page parameters. It builds a list provider from a fresh parameter object that copies
 * only the dates, BillType, SID and DealBIDs and fixes TaskStatus to "1". The provider's Query
 * turns that parameter object into stored-procedure arguments.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Dapper;
using System.Data;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractTask
{
    public class SelectSubcontractTaskBillIndex : SelectBillBaseController<SelectSubcontractTaskBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The detail provider receives pageParams itself, not a copy, so it sees every filter
            // from the request.
            base.Context["DetailDataSource"] = new SelectSubcontractDetailPQBillDetailDataProvider(base.pageParams);
            DropDownItemsModel taskStateListItems = TaskStateListItems();
            base.Context["TaskState"] = taskStateListItems.Items;
            base.Context["TaskStateValue"] = taskStateListItems.DefaultValue;
            base.Context["SelectSelfMadeTaskDispatchBill"] = "SelectSelfMadeTaskDispatchBill" + base.pageParams.BillType;
            // Reads StartDate and EndDate back from Context, so those entries must already be set
            // by InitializeContext. Filters not copied here, such as CID or IsMain, stay at their
            // defaults.
            base.Context["DataSource"] =
                new SelectSubcontractTaskBillIndexProvider(new SelectSubcontractTaskBillPageParam
                {
                    StartDate = base.Context["StartDate"].ToString(),
                    EndDate = base.Context["EndDate"].ToString(),
                    BillType = base.pageParams.BillType,
                    SID = base.pageParams.SID,
                    DealBIDs = base.pageParams.DealBIDs,
                    TaskStatus = "1"
                });
        }

        /// <summary>
        /// Applies the same costing rule as the other selector: Costing 0, 2, 3 or 4 gives true,
        /// and any other value gives false.
        /// </summary>
        public bool AllowDateGoodsnumberCosting()
        {
            bool flag;
            if (UserConfigSetting.Costing != 0 && UserConfigSetting.Costing != 2 && UserConfigSetting.Costing != 3)
            {
                flag = (UserConfigSetting.Costing == 4 ? true : false);
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The range runs from the month-process date to today's date formatted by FormatCN.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("BillType", base.pageParams.BillType, false);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem, false);
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting(), false);
            item.AddContext("IfUseProduceDate", UserConfigSetting.IfUseProduceDate && AllowDateGoodsnumberCosting(), false);
            item.AddContext("IfUseValidDate", UserConfigSetting.IfUseValidDate && AllowDateGoodsnumberCosting(), false);
        }
        /// <summary>
        /// Returns the same four inspection-submission states for every bill type, with the first
        /// one passed true as its third argument.
        /// </summary>
        protected virtual DropDownItemsModel TaskStateListItems()
        {
            var items = new DropDownItemsModel();
            items.AddItem(1, "未完成送检", true);
            items.AddItem(2, "未引用送检");
            items.AddItem(3, "已引用未完成送检");
            items.AddItem(4, "已完成送检");
            return items;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
    [Serializable]
    public class SelectSubcontractTaskBillIndexProvider : ReportMemoryDataSource<SelectSubcontractTaskBillPageParam>
    {
        /// <summary>
        /// The base receives the session connection-string accessor and the parameter object that
        /// Query later reads.
        /// </summary>
        public SelectSubcontractTaskBillIndexProvider(SelectSubcontractTaskBillPageParam argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument)
        { }

        /// <summary>
        /// Replaces the filter object; the next Query uses the new values.
        /// </summary>
        public override void SetQueryParams(SelectSubcontractTaskBillPageParam argument)
        {
            base.queryParams = argument;
        }
        /// <summary>
        /// 设置要查询的参数(订单号，单号编号、交货日期，客户编号、状态)
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            // Text filters go through AsEmptyIfNull so a null becomes an empty value. BillType,
            // the dates, SID and DealBids are passed as they stand.
            var param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@BillType", queryParams.BillType);
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@SID", queryParams.SID);
            param.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            param.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            param.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@DealBids", queryParams.DealBIDs);
            param.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());
            param.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            param.Add("@TaskStatus", queryParams.TaskStatus.AsEmptyIfNull());
            param.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The result is typed dynamic and starts as an empty table, which the stored-procedure
            // result replaces.
            dynamic queryDy = new System.Data.DataTable();
            using (var dbcontext = base.DbContextFactory.Create())
            {
                // Uses the base class's DbContextFactory, and the context is disposed before the
                // table is returned.
                queryDy = dbcontext.QueryDataTable("Web_SelectSubcontractTaskBillIndex_PQ", param, commandType: CommandType.StoredProcedure);
            }
            return queryDy;
        }
        /// <summary>
        /// The report name is the bill type as text. For example, BillType 12 gives "12".
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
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
}
