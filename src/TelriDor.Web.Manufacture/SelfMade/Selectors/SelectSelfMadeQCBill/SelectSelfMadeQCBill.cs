/*
 * Drives the selector page for self-made QC bills. Initialize first runs the base setup. It then
 * writes a start date and today's date into pageParams, and only after that builds the index
 * provider and the detail provider from those parameters, so both are created with the date range
 * already set. InitializeContext sends the state list, bill type, title and the same date pair to
 * the page. GetLoadUrl hands the page's bill type to a shared selector service.
 */
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;


namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeQCBill
{
    public class SelectSelfMadeQCBill:SelectBillBaseController<SelectSelfMadeQCBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // GetStartDate branches on pageParams.IsIni, so IsIni must already be bound when
            // Initialize runs.
            var startDate = GetStartDate();
            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            Context["FillSelectDraftBillDs"] = new SelectSelfMadeQCBillDataProvider(pageParams);
            Context["DataSource"] = new SelectSelfMadeQCBillDetailDataProvider(pageParams);
            // This is true for only four of the CostType values. Any other costing setting leaves
            // ifCheckCost false.
            var ifCheckCost = UserConfigSetting.Costing == (int)CostType.个别计价法
            || UserConfigSetting.Costing == (int)CostType.批次全月一次加权平均法
            || UserConfigSetting.Costing == (int)CostType.计划成本法
            || UserConfigSetting.Costing == (int)CostType.最高最低;
            // The flag needs both settings. If IfUseGoodsNumber is on but the costing method is
            // not one of the four above, the result is false.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && ifCheckCost;//自制品检验单查询界面是否显示库存编码
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
        }

        /// <summary>
        /// When IsIni is 1, the initial bill date is used. Any other value, including 0, falls back
        /// to the month processing date.
        /// </summary>
        private string GetStartDate()
        {
            if (pageParams.IsIni == 1)
            {
                return BaseModules.Utils.ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
        }

        /// <summary>
        /// Builds the state list on each call with fixed codes 1 to 4. Page code that filters by
        /// state must use these same numbers.
        /// </summary>
        private DropDownItemsModel QCStateBindList()
        {
            var rsDropDown = new DropDownItemsModel();
            rsDropDown.AddItem(1, "已引用未完成转单");
            rsDropDown.AddItem(2, "已完成转单");
            rsDropDown.AddItem(3, "未完成转单");
            rsDropDown.AddItem(4, "未引用转单");
            return rsDropDown;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // BillType is an int here and is sent as its string form. For example, 5 becomes "5".
            var billType = pageParams.BillType.ToString();

            item.AddContext("userstype", UserConfigSetting.IfSType)
                .AddContext("qcstatelist", QCStateBindList().Items)
                .AddContext("billtype", billType)
                .AddContext("title", "生产质检单列表")
                .AddContext("IfSType", UserConfigSetting.IfSType)
                .AddContext("startDate", GetStartDate())
                .AddContext("endDate", DateTime.Now.FormatCN());
        }

        [Galbenia.Web.Ajax.WebMethod]
        public CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype) 
        {
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
