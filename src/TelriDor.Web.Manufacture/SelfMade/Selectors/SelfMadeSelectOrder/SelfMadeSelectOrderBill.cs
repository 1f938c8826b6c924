/*
 * Sets up the order-selector page. Initialize builds a master provider for orders and a detail
 * provider for one order's lines, and stores both in Context together with dropdown items and
 * setting flags. Initialize expects Context to already hold StartDate and EndDate, which are the
 * keys InitializeContext adds. InitializeContext also derives an account kind from the order bill
 * type's settings string. GetLoadUrl is a [WebMethod] that passes the bill type to
 * SelectorUtilsService.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelfMadeSelectOrder
{
    public class SelfMadeSelectOrderBill : SelectBillBaseController<SelfMadeSelectOrderBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The date range comes from Context rather than pageParams, so it follows whatever
            // InitializeContext stored. IfCompute is not set, so it keeps its default of "0".
            SelfMadeSelectOrderBillDataProvider dataProvider = new SelfMadeSelectOrderBillDataProvider(new SelfMadeSelectOrderBillQueryParams
            {
                IsIni = pageParams.IsIni,
                SID = pageParams.SID,
                DealBID = pageParams.DealBID,
                BID = pageParams.BID,
                StartDate = Context["StartDate"].ToString(),
                EndDate = Context["EndDate"].ToString(),
                OrderState = pageParams.OrderState,
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                FromMRP = pageParams.FromMRP
            });
            Context["OrderPagerDataSource"] = dataProvider;

            Context["frommrp"] = pageParams.FromMRP;
            // 单据明细数据加载
            string billNumberId = string.Empty;
            // Only for the self-made task bill is the first master row's column 1 taken as the
            // order id. In every other case the id stays empty, and the detail provider then
            // returns an empty table without calling the database.
            if (dataProvider.QueryData.Rows.Count > 0 && pageParams.BillType == BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                billNumberId = dataProvider.QueryData.Rows[0][1].ToString();
            }
            // The detail provider's ReachDate, KID, PID and IfCompute keep their defaults because
            // they are not set here.
            Context["OrderDetailPagerDataSource"] = new SelfMadeSelectOrderBillDetailDataProvider(
                new SelfMadeSelectOrderBillDetailQueryParams
                {
                    BillType = pageParams.BillType,
                    BillNumberId = billNumberId ,
                    FromMRP = pageParams.FromMRP,
                    OrderState = pageParams.OrderState,
                    OrderBillType = pageParams.OrderBillType
                });

            DropDownItemsModel taskListItems = TaskStateListItems(pageParams.BillType);

            // Concatenating an enum gives its name, not its number. For example,
            // SELFMADE_TASKBILL_VCHTYPE gives "SelfMadeSelectOrderBillSELFMADE_TASKBILL_VCHTYPE".
            Context["SelfMadeSelectOrderBill"] = "SelfMadeSelectOrderBill"+pageParams.BillType;
            Context["OrderState"] = taskListItems.Items;
            Context["orderstatuslabel"] = "完成状态";
            Context["OrderStateValue"] = taskListItems.DefaultValue;
            Context["OrderStateText"] = taskListItems.DisplayText;
            Context["IsFreeItem"] =
                TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            Context["IsSuggestQty"] = false;
            // Turned on only when the user setting is on and the costing method is one that
            // AllowDateGoodsnumberCosting accepts.
            Context["IfUseGoodsNumber"] = TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber&&AllowDateGoodsnumberCosting();
        }
        /// <summary>
        /// True only when Costing equals one of the four CostType members listed below; any other
        /// value, including the full-month weighted method, gives false.
        /// </summary>
        public bool AllowDateGoodsnumberCosting()
        {
            //加权全月不能使用生产日期管理
            return TelriDor.Web.Config.UserConfigSetting.Costing == (int)(CostType.先进先出法) ||
                TelriDor.Web.Config.UserConfigSetting.Costing == (int)(CostType.个别计价法) ||
                 TelriDor.Web.Config.UserConfigSetting.Costing == (int)(CostType.分批加权价) ||
                 TelriDor.Web.Config.UserConfigSetting.Costing == (int)(CostType.提单加权价);
        }

        /// <summary>
        /// The self-made task bill gets three states, and every other type also gets Completed. In
        /// both lists only Incompleted passes true as the third argument, and that item feeds
        /// DefaultValue and DisplayText above.
        /// </summary>
        protected virtual DropDownItemsModel TaskStateListItems(BillType billtype)
        {
            var dropDownItems = new DropDownItemsModel();
            if (billtype == BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                dropDownItems.AddItem((int)CommonTaskState.UnReferenced, "未引用", false, true);
                dropDownItems.AddItem((int)CommonTaskState.Referenced, "已引用未完成", false, true);
                dropDownItems.AddItem((int)CommonTaskState.Incompleted, "未完成", true, true);
            }
            else
            {
                dropDownItems.AddItem((int)CommonTaskState.UnReferenced, "未引用", false, true);
                dropDownItems.AddItem((int)CommonTaskState.Referenced, "已引用未完成", false, true);
                dropDownItems.AddItem((int)CommonTaskState.Incompleted, "未完成", true, true);
                dropDownItems.AddItem((int)CommonTaskState.Completed, "已完成", false, true);
            }
            return dropDownItems;
        }


        /// <summary>
        /// 初始化context
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", TelriDor.Web.Config.StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("StypeVisible", TelriDor.Web.Config.UserConfigSetting.IfSType);
            item.AddContext("BillType", (int)pageParams.BillType);
            
            // The settings string for the order bill type is scanned by getBtypeLx for the markers
            // B1 and B2.
            string strBillStyle=BillTypeExtensions.BillSettings(pageParams.OrderBillType, 2, 4);
            item.AddContext("btypeLx", getBtypeLx(strBillStyle));
            item.AddContext("showDealBID", true);
            item.AddContext("BillSettings_UsedThirdPartyPay", TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay);
        }

        #region 返回第三方账户类别
        /// <summary>
        /// The BtypeAll setting wins outright. Otherwise "B1B2" must be tested before "B1" and
        /// "B2", because it contains both. For example, "B1B2" gives 3, "B1" gives 1, "B2" gives 2,
        /// and a string with neither gives the fallback 1.
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            //客户供应商共用
            if (TelriDor.Web.Config.UserConfigSetting.BtypeAll)
                return 3;
            if (strBillStyle.IndexOf("B1B2") >= 0)
                return 3;
            if (strBillStyle.IndexOf("B1") >= 0)
                return 1;
            if (strBillStyle.IndexOf("B2") >= 0)
                return 2;
            return 1;

        }
        #endregion

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            var result = SelectorUtilsService.GetLoadUrl(billtype);
            return result;
        }
    }
}
