/*
 * Sets up the plan selector page as two linked lists: plan bills and the detail lines of one plan.
 * Initialize builds the plan provider first, because the detail provider takes its bill number
 * from the plan provider's QueryData. Initialize then fills the task-state dropdown and sets the
 * title, column flags and caption, which depend on BillType and, for MRP, on SearchBillType.
 * InitializeContext supplies the start and end dates that Initialize reads back and allows goods
 * numbers only under certain costing settings.
 */
using System;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

using JalviTec.ORM;
using Galbenia.Web;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    class SelectSelfMadePlanBill : SelectBillBaseController<SelectSelfMadePlanBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The start and end dates come from Context, not from pageParams, so the values
            // InitializeContext adds are the ones that are queried. BillType is cast from the enum
            // to int.
            var list = new SelectSelfMadePlanBillDataProvider(new SelectSelfMadePlanBillQueryParams
            {
                TaskState = pageParams.TaskState,
                StartDate= Context[nameof(pageParams.StartDate)].ToString(),
                EndDate = Context[nameof(pageParams.EndDate)].ToString(),
                PlanStartDate = pageParams.PlanStartDate,
                PlanEndDate = pageParams.PlanEndDate,
                WID = pageParams.WID,
                EID = pageParams.EID,
                BillCode = pageParams.BillCode,
                PID = pageParams.PID,
                Comment = pageParams.Comment,
                Explain = pageParams.Explain,
                BillType=(int)pageParams.BillType,
                SearchBillType=pageParams.SearchBillType,
                FromMRP=pageParams.FromMRP
            });
            Context["PlanPagerDataSource"] = list;
            Context["SelectSelfMadePlanBill"] = "SelectSelfMadePlanBill" + pageParams.BillType;

            Context["frommrp"] = pageParams.FromMRP;

            //默认选中第一个计划
            string firstbillnumber = string.Empty;
            // Only MRP pages select a plan in advance. For other bill types, or when the plan list
            // is empty, the detail query runs with an empty bill number.
            if (list.QueryData.Rows.Count > 0 && pageParams.BillType == BillType.MRP_VCHTYPE)
            {
                // Column index 1 of the first row is taken as the bill number, so this depends on
                // the column order the procedure returns.
                firstbillnumber = list.QueryData.Rows[0][1].ToString();
            }

            // Only these four values reach the detail query; none of the plan filters are passed
            // on.
            Context["PlanDetailPagerDataSource"] =
                new SelectSelfMadePlanBillDetailDataProvider(new SelectSelfMadePlanBillDetailQueryParams
                {
                    BillNumberID = firstbillnumber,
                    BillType= pageParams.BillType,
                    SearchBillType = pageParams.SearchBillType,
                    FromMRP=pageParams.FromMRP
                });

            // The dropdown's default comes from the model built in TaskStateListItems, where only
            // item 3 passes true as the third argument.
            var taskstate = TaskStateListItems(pageParams.BillType);
            this.Context["TaskState"] = taskstate.Items;
            this.Context["TaskStateValue"] = taskstate.DefaultValue;

            this.Context["IsSuggestQty"] = false;

            // For MRP, SearchBillType decides: SELFMADE_PLAYBILL gives the production plan title
            // (生产计划), and any other value gives the outsourced processing plan title (委外加工计划). For
            // other pages, SELFMADE_TASKBILL gives the production title and anything else the
            // outsourced one.
            this.Context["title"] = pageParams.BillType == BillType.MRP_VCHTYPE ? (pageParams.SearchBillType == (int)BillType.SELFMADE_PLAYBILL_VCHTYPE ? "生产计划" : "委外加工计划") : (pageParams.BillType == BillType.SELFMADE_TASKBILL_VCHTYPE ? "生产计划" : "委外加工计划");
            this.Context["showwid"] = (pageParams.BillType == BillType.MRP_VCHTYPE ? (pageParams.SearchBillType == (int)BillType.SELFMADE_PLAYBILL_VCHTYPE ? 1 : 0) : (pageParams.BillType == BillType.SELFMADE_TASKBILL_VCHTYPE ? 1 : 0)) == 1;
            // The two flags do not cover every case. A page that is not MRP and whose BillType is
            // neither task type gets false for both showwid and showdealbid.
            this.Context["showdealbid"] = (pageParams.BillType == BillType.MRP_VCHTYPE ? (pageParams.SearchBillType == (int)BillType.SUBCONTRACT_PLAYBILL_VCHTYPE ? 1 : 0) : (pageParams.BillType == BillType.SUBCONTRACT_TASKBILL_VCHTYPE ? 1 : 0)) == 1;
            // The caption depends only on BillType, so MRP pages always get the second caption
            // (经手人).
            this.Context["EidCaption"] = (pageParams.BillType == BillType.SELFMADE_TASKBILL_VCHTYPE ? "负责人" : "经手人");
        }
        public bool AllowDateGoodsnumberCosting()
        {
            // Goods numbers are allowed only for costing values 0, 2, 3 and 4. A value of 1, or
            // any other value, returns false.
            return (UserConfigSetting.Costing == 0||UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4);
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);

            item.AddContext("BillType", (int)pageParams.BillType, false);
            item.AddContext("searchbilltype", pageParams.SearchBillType, false);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem, false);
            // The client sees true only when the goods-number option is on and the costing value
            // passes AllowDateGoodsnumberCosting.
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting(), false);
        }
        /// <summary>
        /// 加载下达状态列表项
        /// </summary>
        protected virtual DropDownItemsModel TaskStateListItems(BillType billtype)
        {
            DropDownItemsModel list = new DropDownItemsModel();
            // MRP gets three states. Every other bill type also gets a fourth, completed state
            // (已完成下达).
            if (billtype == BillType.MRP_VCHTYPE)
            {
                list.AddItem(1, "未下达",false,true);
                list.AddItem(2, "已下达未完成",false,true);
                list.AddItem(3, "未完成下达", true, true);
            }
            else
            {
                list.AddItem(1, "未下达", false, true);
                list.AddItem(2, "已下达未完成", false, true);
                list.AddItem(3, "未完成下达", true, true);
                list.AddItem(4, "已完成下达", false, true);
            }
            return list;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
