/*
 * Sets up the selector page that lists subcontract task bills to pick from, changing labels,
 * visible columns and state filters according to the requested BillType. InitializeContext puts
 * the date range, the currency list and the batch and date flags into the page context. Initialize
 * then reads that date range back and builds two list data providers and one detail provider from
 * it, together with the task-state and subcontract-type drop-downs. AllowDateGoodsnumberCosting
 * gates the goods-number, produce-date and valid-date flags by the configured costing method.
 * GetLoadUrl lets client script look up where a chosen bill type is loaded.
 */
using System;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractTask
{
    public class SelectSubcontractTaskBill : SelectBillBaseController<SelectSubcontractTaskBillPageParam>
    {
        /// <summary>
        /// Writes the page's Context keys in two passes: first a default set of labels and
        /// visibility flags, then overrides for the BillType that was requested.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DropDownItemsModel taskStateListItems = TaskStateListItems();
            // The key's value is its own name with the bill type appended. For example, BillType 5
            // gives "SelectSubcontractTaskBill5".
            base.Context["SelectSubcontractTaskBill"] = "SelectSubcontractTaskBill" + base.pageParams.BillType;

            // These values are the defaults and fit the material-issue layout. Each BillType block
            // below overwrites only the keys it changes, so a BillType that matches no block keeps
            // all of these defaults.
            base.Context["statelabel"] = "发料状态";
            base.Context["taskstateText"] = "所有发料状态";
            base.Context["isShowMaterial"] = true;
            base.Context["isShowMaterialBack"] = false;
            base.Context["isShowReach"] = false;
            base.Context["isShow"] = true;
            base.Context["isShowMaterialRemark"] = true;
            base.Context["isShowLoadProductMaterial"] = false;

            // This is true only for the receive bill when the user setting is on. The task bill
            // block below sets it from the setting alone, and every other bill type gets false.
            base.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency && base.pageParams.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            base.Context["donestate"] = 2;
            base.Context["reworkstate"] = 0;
            base.Context["isShowLoadIsMain"] = true;
            base.Context["isreworkstate"] = false;
            base.Context["Title"] = "委外加工任务单列表";
            base.Context["reachqtylabel"] = "完工入库数量";
            // Material-back bills hide the material columns and show the material-back ones. They
            // keep the issue-status labels.
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE)
            {
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = true;
                base.Context["isShowReach"] = false;
                base.Context["isShow"] = false;
                base.Context["isShowLoadIsMain"] = true;
            }
            // Receive bills switch the state labels and the reached-quantity label to acceptance
            // wording. They show the reach columns and hide the material and remark columns.
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                base.Context["statelabel"] = "验收状态";
                base.Context["taskstateText"] = "所有验收状态";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = true;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadIsMain"] = true;
                base.Context["reachqtylabel"] = "完工验收数量";
            }
            // Task bills use the rework title and a completion-type filter. They show the
            // load-product-material option and hide the IsMain option.
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
            {
                base.Context["statelabel"] = "完工类型";
                base.Context["taskstateText"] = "所有完工类型";
                base.Context["isShowMaterial"] = false;
                base.Context["isShowMaterialBack"] = false;
                base.Context["isShowReach"] = false;
                base.Context["isShowMaterialRemark"] = false;
                base.Context["isShowLoadProductMaterial"] = true;
                base.Context["Title"] = "委外加工任务单（返工）列表";
                base.Context["isShowLoadIsMain"] = false;
                base.Context["isreworkstate"] = true;
                base.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            }
            // The state drop-down items and their default come from the model built at the top of
            // the method. That model is empty for a BillType with no matching branch.
            base.Context["TaskState"] = taskStateListItems.Items;
            base.Context["TaskStateValue"] = taskStateListItems.DefaultValue;
            // The provider's filter copies the dates already placed in Context by
            // InitializeContext, plus BillType, SID, CID, DealBIDs and IsMain from the request.
            // DoneState is fixed to "2" and TaskStatus to "1". Calling ToString on the two date
            // entries needs them to be present.
            base.Context["PagerDataSource"] =
                new SelectSubcontractTaskBillDataProvider(new SelectSubcontractTaskBillPageParam
                {
                    StartDate = base.Context["StartDate"].ToString(),
                    EndDate = base.Context["EndDate"].ToString(),
                    BillType = base.pageParams.BillType,
                    SID = base.pageParams.SID,
                    CID = base.pageParams.CID,
                    DealBIDs = base.pageParams.DealBIDs,
                    IsMain = base.pageParams.IsMain,
                    DoneState = "2",
                    TaskStatus = "1"
                });
            // This is a second, separate provider with identical arguments, so each pager holds
            // its own parameter object.
            base.Context["PagerDataSource1"] =
                new SelectSubcontractTaskBillDataProvider(new SelectSubcontractTaskBillPageParam
                {
                    StartDate = base.Context["StartDate"].ToString(),
                    EndDate = base.Context["EndDate"].ToString(),
                    BillType = base.pageParams.BillType,
                    SID = base.pageParams.SID,
                    CID = base.pageParams.CID,
                    DealBIDs = base.pageParams.DealBIDs,
                    IsMain = base.pageParams.IsMain,
                    DoneState = "2",
                    TaskStatus = "1"
                });
            // No bill is chosen yet, so the detail provider starts with an empty BillNumberID and
            // only the BillType set.
            base.Context["DetailDataSource"] =
                new SelectSubcontractTaskBillDetailDataProvider(new SelectSubcontractTaskBillPageParam
                {
                    BillNumberID = string.Empty,
                    BillType = base.pageParams.BillType
                });
                base.Context["subcontracttype"] = SubcontractType().Items;
        }

        /// <summary>
        /// Returns true when Costing is 0, 2, 3 or 4 and false for any other value. For example,
        /// Costing 1 gives false and Costing 4 gives true.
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
            //此处需要从StypeMonthProc表取数
            string MonthProcDate = StypeMonthProcSetting.MonthProcDate;
            // StartDate is the month-process date and EndDate is today, formatted by FormatCN.
            item.AddContext("StartDate", MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("Currencies", GetCurrencies(), false);
            item.AddContext("BillType", base.pageParams.BillType, false);
            item.AddContext("Cid", base.pageParams.CID, false);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem, false);
            // Each of these three flags is on only when the user setting is on and the costing
            // method allows it. For example, IfUseGoodsNumber on with Costing 1 yields false.
            item.AddContext("IfUseGoodsNumber", UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting(), false);
            item.AddContext("IfUseProduceDate", UserConfigSetting.IfUseProduceDate && AllowDateGoodsnumberCosting(), false);
            item.AddContext("IfUseValidDate", UserConfigSetting.IfUseValidDate && AllowDateGoodsnumberCosting(), false);
        }
        /// <summary>
        /// Returns the currencies not flagged Deleted, highest CID first, using a context from the
        /// factory registered under an empty name. The list is returned inside the using block, so
        /// the context is disposed as the method exits.
        /// </summary>
        public IHashObjectList GetCurrencies()
        {
            string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                IHashObjectList queryDy = dbcontext.Select(strSql, null);
                return queryDy;
            }
        }
        /// <summary>
        /// Builds one fixed option set per subcontract bill type, and only the first option of each
        /// set is passed true as its third argument. A BillType outside the four handled returns an
        /// empty model. The method is virtual so derived pages can supply other options.
        /// </summary>
        protected virtual DropDownItemsModel TaskStateListItems()
        {
            var items = new DropDownItemsModel();
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE)
            {
                items.AddItem(1, "未完成发料", true);
                items.AddItem(2, "未发料");
                items.AddItem(3, "已发料未完成");
                items.AddItem(4, "已完成发料");
            }
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE)
            {
                items.AddItem(1, "已发料", true);
                items.AddItem(2, "已发料未完成");
                items.AddItem(3, "已完成发料");
                items.AddItem(4, "未发料");
            }
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                items.AddItem(1, "未完成验收", true);
                items.AddItem(2, "未验收");
                items.AddItem(3, "已验收未完成");
                items.AddItem(4, "已完成验收");
            }
            if (base.pageParams.BillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE)
            {
                items.AddItem(1, "全部", true);
                items.AddItem(2, "次品");
                items.AddItem(3, "废品");
            }
            return items;
        }
        /// <summary>
        /// The values are 1, 3 and 2 in display order, so an option's position does not equal its
        /// value.
        /// </summary>
        private DropDownItemsModel SubcontractType()
        {
            var items = new DropDownItemsModel();
            items.AddItem(1, "正常");
            items.AddItem(3, "工序加工");
            items.AddItem(2, "返工");
            return items;
        }
        /// <summary>
        /// Exposed to client script through the WebMethod attribute; it only forwards the bill type
        /// to SelectorUtilsService.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
