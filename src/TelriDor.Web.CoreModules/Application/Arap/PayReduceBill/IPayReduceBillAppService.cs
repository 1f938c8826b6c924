/*
 * Adds one own member for PayReduceBill, which loads a PayReduceBillOutput by bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Arap.PayReduceBill
{
    /// <summary>
    /// Saving, passing and auditing come from the inherited contracts, each closed over
    /// PayReduceBillInput.
    /// </summary>
    public interface IPayReduceBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PayReduceBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<PayReduceBillInput>, IBillAuditingAppService<PayReduceBillInput>
    {
        /// <summary>
        /// 根据单据编号查找单据信息
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        PayReduceBillOutput LoadBill(long billNumberID);
    }
}
