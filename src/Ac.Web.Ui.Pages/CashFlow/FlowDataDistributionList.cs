/*
 * Backs the cash flow distribution list page. Initialize fills the page context with query
 * condition and scheme sources, permission flags and the grid source. The web methods act on
 * selected vouchers through the flow distribution list service or the automatic distribution
 * service. Locking and batch auto distribution require the distribution update permission, while
 * fetching bill details checks no permission.
 */
using Ac.Business.Core.Bill.Voucher;
using Ac.Core;
using Ac.IBusiness.Report.CashFlow;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class FlowDataDistributionList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.CashFlow);
            Context.SetQuerySchemeDataSource(QuerySchemeType.FlowDataDistributionList);
            Context["Limit_Flow_Data_Distribution_Update"] = UserPermission.Limit_Flow_Data_Distribution_Update;
            Context["Limit_Flow_Data_Distribution_Export"] = UserPermission.Limit_Flow_Data_Distribution_Export;
            Context["Limit_Flow_Data_Distribution_Print"] = UserPermission.Limit_Flow_Data_Distribution_Print;
            var hasVoucherLookOtherPermission = UserPermission.Limit_Voucher_LookOther;
            Context["Limit_Voucher_LookOther"] = hasVoucherLookOtherPermission;
            // A user without permission to view vouchers made by others gets a tip saying so; a
            // user with that permission gets an empty tip.
            Context["Limit_Voucher_LookOther_Tip"] = hasVoucherLookOtherPermission
                ? string.Empty
                : "你没有查看他人制作的凭证权限";
            Context["GridDataSource"] = new FlowDataDistributionListDataSource();
        }

        [WebMethod]
        public ObjResult<bool> VoucherLock(long[] voucherIds, bool isLock)
        {
            if (!UserPermission.Limit_Flow_Data_Distribution_Update)
            {
                return this.NoPermissionResult<bool>();
            }
            // The lock or unlock result comes straight from the service, which is resolved from
            // the container on each call.
            return IocManager.Resolve<IFlowDataDistributionListService>().VoucherLock(voucherIds, isLock);
        }

        [WebMethod]
        public ObjResult<Model.CashFlow.Report.FlowDataDistributionDetailDto> GetBillDetails(long voucherId)
        {
            return IocManager.Resolve<IFlowDataDistributionListService>().GetBillDetails(voucherId);
        }

        /// <summary>
        /// 现金流量分配批量自动分配
        /// </summary>
        /// <param name="voucherIds">凭证Ids</param>
        [WebMethod]
        public ObjResult<bool> BatchAutoDistribution(long[] voucherIds)
        {
            if (!UserPermission.Limit_Flow_Data_Distribution_Update)
            {
                return this.NoPermissionResult<bool>();
            }
            var autoDist = new FlowAtuoDistributionService();
            // The ids are passed with true as the first argument, and success is reported once
            // Execute returns, without checking any outcome.
            autoDist.Execute(true, voucherIds);
            return new ObjResult<bool>(true);
        }
    }
}
