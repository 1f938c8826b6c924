/*
 * Prepares the selection page for loading request bills, with a header list and a detail list.
 * InitializeContext puts dates, currencies, bill types and the two dropdown lists into the page
 * context. Initialize builds two pager data sources from the page parameters, and it reads the
 * StartDate and EndDate context values added by InitializeContext. The class also exposes the
 * load-URL lookup and an audit-flow check, and it identifies itself through IPageIdentity.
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
    /// Controller typed on LoadRequestBillPageParam; it also implements IPageIdentity through the
    /// overrides at the end.
    /// </summary>
    public class LoadRequestBill : SelectBillBaseController<LoadRequestBillPageParam>, IPageIdentity
    {
        /// <summary>
        /// After base.Initialize, Context must already hold StartDate and EndDate, because ToString
        /// is called on both entries when the header query parameters are built.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Header source: the filter values come from pageParams, and completed bills are
            // included.
            var requestPagerDataSource = new RequestPagerDataSourceProvider(new LoadRequestQueryParams
                                                                             {
                                                                                 IfAudit = 0,//只取已审核
                                                                                 IsIni = base.pageParams.IsIni,//加载期初单据标志
                                                                                 SID = base.pageParams.SID,
                                                                                 DID = base.pageParams.DID.ToString(),
                                                                                 BillProperty = base.pageParams.BillProperty,
                                                                                 StartDate = base.Context["StartDate"].ToString(),
                                                                                 EndDate = base.Context["EndDate"].ToString(),
                                                                                 Cid = base.pageParams.Cid,
                                                                                 PlanState = base.pageParams.PlanState,
                                                                                 AskState = base.pageParams.AskState,
                                                                                 OrderBillType = base.pageParams.OrderBillType,
                                                                                 BillType = base.pageParams.BillType,
                                                                                 IsIncludeCompleted = true//包含已完成
                                                                             });
            base.Context["RequestPagerDataSource"] = requestPagerDataSource;
            // Detail source: it shares the order bill type, bill type, plan state and ask state
            // with the header source, and BillNumberId is left as an empty string.
            var alternativePagerDataSource = new RequestDetailPagerDataSourceProvider(new LoadRequestDetailQueryParams
                                                                                    {
                                                                                        OrderBillType = base.pageParams.OrderBillType,
                                                                                        BillType = base.pageParams.BillType,
                                                                                        BillNumberId = string.Empty,//只取标准品
                                                                                        PlanState = base.pageParams.PlanState,
                                                                                        AskState = base.pageParams.AskState,
                                                                                        IsIncludeCompleted = true
                                                                                    });
            base.Context["RequestDetailPagerDataSource"] = alternativePagerDataSource;
            // The user's IsFreeItem setting is passed through unchanged for the page.
            base.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
        }

        /// <summary>
        /// Fills the context entries the page and Initialize rely on. StartDate comes from the
        /// month-process setting, and EndDate is today's date formatted with FormatCN. The
        /// bill-type and currency values are added as ints taken from pageParams.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", System.DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("Currencies", GetCurrencies(), false);
            // The enum parameters are cast to int, so the context holds numbers rather than enum
            // names.
            item.AddContext("OrderBillType", (int)base.pageParams.OrderBillType, false);
            item.AddContext("BillType", (int)base.pageParams.BillType, false);
            item.AddContext("Cid", base.pageParams.Cid, false);
            string strBillStyle = ApplicationUtil.CheckBillInfo((int)base.pageParams.OrderBillType, 2, 4);
            // These two entries use the AddContext overload without the third argument.
            item.AddContext("showDealBID", true);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);
            // Only the Items of each dropdown model are stored; AskState and PlanState build new
            // models on every call.
            item.AddContext("askstatelist", AskState().Items);
            item.AddContext("planstatelist", PlanState().Items);
        }
        /// <summary>
        /// Ajax web method that delegates to SelectorUtilsService.GetLoadUrl with the given bill
        /// type.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)//普通加载单据自定义url 
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        //判断审核流程是否存在
        public int IsExistsAuditingFlow(BillType billtype, int sid)
        {
            // Counts the flow settings for this SID and bill type that are not stopped and have at
            // least one detail row in Re_AuditingFlowDetail. Both values are passed as parameters.
            const string strSql = @"SELECT count(billtype)
                                        FROM RE_AuditingFlowSet
                                        WHERE   SID=@SID AND  BillType=@billtype AND IfStopped = 0
                                                        AND EXISTS(SELECT 1 FROM Re_AuditingFlowDetail WHERE Re_AuditingFlowDetail.AuditingID=RE_AuditingFlowSet.AuditingID)";
            using (var cxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billtype", billtype);
                param.Add("@SID", sid);
                var ret = cxt.QueryFirstOrDefault<int>(strSql, param);
                // The result is encoded as 2 when no such flow exists and 1 otherwise; a count of
                // 3, for example, still returns 1.
                if (ret == 0)
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// 询价状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel AskState()
        {
            // Two options: 0 and 1, each added with false as the third argument.
            DropDownItemsModel model = new DropDownItemsModel();
            model.AddItem(0, "未询价", false);
            model.AddItem(1, "已询价", false);
            return model;
        }

        /// <summary>
        /// 计划状态
        /// </summary>
        /// <returns></returns>
        private DropDownItemsModel PlanState()
        {
            // Nine plan-state options numbered 1 to 9 in a fixed order.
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

        public Galbenia.Web.Script.IHashObjectList GetCurrencies()
        {

            // Same currency query as the bill selector, but the rows are returned as read, with no
            // blank row in front.
            string SQL = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.Select(SQL);
            }
        }
        #region  IIdentity 成员

        /// <summary>
        /// Fixed page identity string; it does not depend on the page parameters.
        /// </summary>
        public override string IdentityID()
        {
            return "LoadRequestBill";
        }

        /// <summary>
        /// Ignores the supplied list and always returns a new, empty dictionary.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            IDictionary<string, string> dic = new Dictionary<string, string>();
            return dic;
        }
        #endregion
    }
}
