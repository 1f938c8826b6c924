/*
 * Builds the page context for a purchase request bill selector. InitializeContext publishes the
 * dates, visibility flags and dropdown lists into the context. Initialize then combines page
 * parameters with those context dates to create two pager data providers, one for bill headers and
 * one for bill lines, and stores each under a fixed context key. Three private builders supply the
 * order, completion and plan dropdown models. GetLoadUrl forwards to SelectorUtilsService,
 * IsExistsAuditingFlow runs its own database query, and the identity members return fixed values.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Selector for loading purchase request bills. Its header grid is fixed to audited bills,
    /// OrderState "3" and CompleteState "1", which match the default items of the two dropdowns
    /// built further down.
    /// </summary>
    public class BuyBillLoadRequestBill : SelectBillBaseController<BuyBillLoadRequestBillPageParam>, IPageIdentity
    {
        public override void Initialize()
        {
            // Initialize reads Context["StartDate"] and Context["EndDate"], which are set up in
            // InitializeContext. That only works if base.Initialize has filled the context first.
            // If either key is absent, ToString would throw.
            base.Initialize();
            // The header filter mixes page parameters with fixed values. IfAudit 0, OrderState "3"
            // and CompleteState "1" are written here, not read from the dropdowns, so changing a
            // dropdown default in OrderState or CompleteState leaves this query's values
            // unchanged. DID is converted to a string here, while SID is passed as given.
            var requestPagerDataSource = new BuyBillLoadRequestPagerDataSourceProvider(new BuyBillLoadRequestQueryParams
                                                                             {
                                                                                 IfAudit = 0,//只取已审核
                                                                                 SID = base.pageParams.SID,
                                                                                 DID = base.pageParams.DID.ToString(),
                                                                                 BillProperty = base.pageParams.BillProperty,
                                                                                 StartDate = base.Context["StartDate"].ToString(),
                                                                                 EndDate = base.Context["EndDate"].ToString(),
                                                                                 OrderBillType = base.pageParams.OrderBillType,
                                                                                 BillType = base.pageParams.BillType,
                                                                                 OrderState = "3",
                                                                                 CompleteState = "1"
                                                                             });
            // Only the string key connects this provider to the code that reads it, so any reader
            // must use the same spelling.
            base.Context["RequestPagerDataSource"] = requestPagerDataSource;
            // The line provider starts with an empty BillNumberId and IsIncludeCompleted set to
            // true. PlanState comes from the page parameters, not from the PlanState dropdown,
            // which has no default item.
            var alternativePagerDataSource = new BuyBillLoadRequestDetailPagerDataSourceProvider(new BuyBillLoadRequestDetailQueryParams
                                                                                    {
                                                                                        OrderBillType = base.pageParams.OrderBillType,
                                                                                        BillType = base.pageParams.BillType,
                                                                                        BillNumberId = string.Empty,//只取标准品
                                                                                        PlanState = base.pageParams.PlanState,
                                                                                        IsIncludeCompleted = true
                                                                                    });
            base.Context["RequestDetailPagerDataSource"] = alternativePagerDataSource;
            //是否是赠品
            base.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            // The client key includes OrderBillType, giving each order bill type its own key.
            base.Context["BuyBillLoadRequestBill"] = "BuyBillLoadRequestBill" + base.pageParams.OrderBillType;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // Both dates are stored here and later read back in Initialize with ToString. The
            // start comes from MonthProcDate, and the end is the current date formatted by
            // FormatCN.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", System.DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            // OrderBillType and BillType are cast from their enum types to int before they are
            // stored.
            item.AddContext("OrderBillType", (int)base.pageParams.OrderBillType, false);
            item.AddContext("BillType", (int)base.pageParams.BillType, false);
            item.AddContext("Cid", base.pageParams.Cid, false);
            // Type 301 and 采购入库单 use different captions and columns. Every other BillType gets an
            // empty OrderState dropdown.
            item.AddContext("OrderStateTitle", base.pageParams.BillType == BillType.BUY_VCHTYPE ? "单据入库状态" : "单据订购状态");
            // Each quantity flag is true for exactly one bill type. For any BillType other than
            // BUYORDER_VCHTYPE and BUY_VCHTYPE, both flags are false.
            item.AddContext("ShowUnorderQty", (base.pageParams.BillType == BillType.BUYORDER_VCHTYPE));
            item.AddContext("ShowUnreachQty", base.pageParams.BillType == BillType.BUY_VCHTYPE);
            item.AddContext("BackAffectsCompleteStatus", UserConfigSetting.BackAffectsCompleteStatus);
            string strBillStyle = ApplicationUtil.CheckBillInfo((int)base.pageParams.OrderBillType, 2, 4);
            item.AddContext("showDealBID", true);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);
            // Each dropdown model is built once, and its Items, DefaultValue and DisplayText are
            // published under three separate keys that share a prefix.
            DropDownItemsModel OrderStatemodel = OrderState();
            item.AddContext("OrderState", OrderStatemodel.Items);
            item.AddContext("OrderStateValue", OrderStatemodel.DefaultValue);
            item.AddContext("OrderStateText", OrderStatemodel.DisplayText);
            DropDownItemsModel CompleteStatemodel = CompleteState();
            item.AddContext("CompleteState", CompleteStatemodel.Items);
            item.AddContext("CompleteStateValue", CompleteStatemodel.DefaultValue);
            item.AddContext("CompleteStateText", CompleteStatemodel.DisplayText);

            // Only the item list of the plan dropdown is published. No default value or display
            // text is stored for it.
            item.AddContext("PlanState", PlanState().Items);
        }

        /// <summary>
        /// The incoming int is passed unchanged to SelectorUtilsService.GetLoadUrl, and its result
        /// is returned as is.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)//普通加载单据自定义url
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        //判断审核流程是否存在
        public int IsExistsAuditingFlow(BillType billtype, int sid)
        {
            // Counts the audit flow setups for this SID and bill type that are not stopped and
            // that have at least one detail row in Re_AuditingFlowDetail. A setup with no detail
            // rows does not count.
            const string strSql = @"SELECT count(billtype)
                                        FROM RE_AuditingFlowSet
                                        WHERE   SID=@SID AND  BillType=@billtype AND IfStopped = 0
                                                        AND EXISTS(SELECT 1 FROM Re_AuditingFlowDetail WHERE Re_AuditingFlowDetail.AuditingID=RE_AuditingFlowSet.AuditingID)";
            using (var cxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Both values are bound as parameters, not concatenated into the SQL. The BillType
                // enum is passed as it is.
                param.Add("@billtype", billtype);
                param.Add("@SID", sid);
                var ret = cxt.QueryFirstOrDefault<int>(strSql, param);
                // COUNT always returns one row, so ret is 0 when nothing matches. The method maps
                // zero to 2 and any positive count to 1. For example, two matching setups give ret
                // 2, and the method returns 1.
                if (ret == 0)
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// 业务状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel OrderState()
        {
            // A new model is built on every call, so the two branches never add to an earlier
            // list.
            DropDownItemsModel model = new DropDownItemsModel();
            // Both branches mark item 3 (未完成) as the default, which lines up with the hard-coded
            // OrderState "3" in the query. Any other BillType returns an empty model with no
            // default.
            if (base.pageParams.BillType == BillType.BUYORDER_VCHTYPE)
            {
                model.AddItem(1, "已引用未完成", false);
                model.AddItem(2, "已引用完成", false);
                model.AddItem(3, "未完成", true);
                model.AddItem(4, "未引用", false);
            }
            else if (base.pageParams.BillType == BillType.BUY_VCHTYPE)
            {
                model.AddItem(1, "已到货未完成", false);
                model.AddItem(2, "已到货完成", false);
                model.AddItem(3, "未完成", true);
                model.AddItem(4, "未到货", false);
            }
            return model;
        }

        /// <summary>
        /// 完成状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel CompleteState()
        {
            // Exactly two items are added, and only the first is flagged as the default.
            DropDownItemsModel model = new DropDownItemsModel();
            // The default of 1 matches the CompleteState "1" hard-coded in the header query.
            model.AddItem(1, "未完成", true);
            model.AddItem(2, "已完成", false);
            return model;
        }

        /// <summary>
        /// 计划状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel PlanState()
        {
            // Nine plan states are added with keys 1 through 9 in order. None is flagged as the
            // default, which is why InitializeContext publishes only the Items.
            DropDownItemsModel model = new DropDownItemsModel();
            model.AddItem(1, "请购", false);
            model.AddItem(2, "接收", false);
            model.AddItem(3, "反馈", false);
            model.AddItem(4, "修正", false);
            model.AddItem(5, "分配", false);
            model.AddItem(6, "比价", false);
            model.AddItem(7, "取消", false);
            model.AddItem(8, "入库", false);
            model.AddItem(9, "订单", false);
            return model;
        }

        #region  IIdentity 成员

        public override string IdentityID()
        {
            // This string matches the prefix that Initialize stores under the
            // BuyBillLoadRequestBill context key before appending OrderBillType.
            return "BuyBillLoadRequestBill";
        }

        /// <summary>
        /// Maps one fixed page-config key to "131". The incoming pageConfigID list is not read.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            // A new dictionary is created on each call, so callers may change the returned
            // instance without affecting later calls.
            IDictionary<string, string> idic = new Dictionary<string, string>();
            // Both the key and the value are stored as strings. The dictionary holds only this
            // single entry, whatever was passed in.
            idic.Add("510030199", "131");
            return idic;
        }
        #endregion
    }
}
