/*
 * Declares the service contract for the overflow bill, combining the shared bill, save, pass,
 * auditing and license interfaces typed to OverFlowBillInput; unlike the other-in and other-out
 * contracts, it declares no RedWord member.
 */
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill
{
    /// <summary>
    /// 溢余单
    /// </summary>
    public interface IOverFlowBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<OverFlowBillInput>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, IPassBillCoreAppProvider<OverFlowBillInput>, IPassBillProvider, IBillAuditingAppService<OverFlowBillInput>
    {
        /// <summary>
        /// Loads by bill number id alone, with no bill type argument.
        /// </summary>
        OverFlowBillOutput LoadBill(long billNumberID);
    }
}
