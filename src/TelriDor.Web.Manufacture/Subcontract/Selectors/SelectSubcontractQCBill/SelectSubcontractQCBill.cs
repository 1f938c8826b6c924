/*
 * Prepares a selector page that lists subcontract QC bills. Initialize first lets the base
 * controller run. It then fills pageParams with a date range and builds the master-list and detail
 * data providers from that same pageParams, so the range has to be set before either provider is
 * created. InitializeContext sends the client the bill type, title, state dropdown and dates.
 * GetLoadUrl answers client calls by passing the bill type on to SelectorUtilsService.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractQCBill
{
    public class SelectSubcontractQCBill : SelectBillBaseController<SelectSubcontractQCBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //单据开始时间
            string startDate = TelriDor.Web.Config.StypeMonthProcSetting.MonthProcDate;
            // StartDate here is always the month-process date, even when IsIni is 1; only the
            // startDate sent through InitializeContext switches to the initial-bill date.
            this.pageParams.StartDate = startDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            Context["FillSelectDraftBillDs"] = new SelectSubcontractQCBillDataProvider(this.pageParams);
            Context["DataSource"] = new SelectSubcontractQCBillDetailDataProvider(this.pageParams);
            // Costing values 0, 2, 3 and 4 count as true. For example, Costing 1 makes
            // IfUseGoodsNumber false even when the goods-number setting is on.
            var costing = Config.UserConfigSetting.Costing == 0 ||
                  Config.UserConfigSetting.Costing == 2 ||
                  Config.UserConfigSetting.Costing == 3 ||
                  Config.UserConfigSetting.Costing == 4;
            Context["IfUseGoodsNumber"] = Config.UserConfigSetting.IfUseGoodsNumber && costing;
            Context["IsFreeItem"] = Config.UserConfigSetting.IsFreeItem;
        }

        /// <summary>
        /// 获取开始时间
        /// </summary>
        /// <returns></returns>
        private string GetStartDate()
        {
            // IsIni 1 picks the initial-bill date; any other value, including 0, falls back to the
            // month-process date.
            if (this.pageParams.IsIni == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            return Config.StypeMonthProcSetting.MonthProcDate;
        }

        /// <summary>
        /// 查询状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel QCStateBindList()
        {
            // Keys 1 to 4 are the state values the client can choose from, each added with its
            // text label.
            DropDownItemsModel list = new DropDownItemsModel();
            list.AddItem(1, "已引用未完成转单", false);
            list.AddItem(2, "已完成转单", false);
            list.AddItem(3, "未完成转单", false);
            list.AddItem(4, "未引用转单", false);
            return list;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The bill type goes to the client as a string, not as the int held in pageParams.
            var billType = pageParams.BillType.ToString();
            item.AddContext("userstype", TelriDor.Web.Config.UserConfigSetting.IfSType);
            item.AddContext("qcstatelist", QCStateBindList().Items);
            item.AddContext("billtype", billType);
            item.AddContext("title", "委外质检单列表");
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            item.AddContext("btypeLx", 2);
            item.AddContext("startDate", GetStartDate());
            item.AddContext("endDate", DateTime.Now.FormatCN());
        }
        /// <summary>
        /// Exposed as an Ajax method so the client can ask for the load URL of any bill type it
        /// names.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
