/*
 * Offers one own member for ChargeOffBill, which loads a ChargeOffBillOutput by bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill
{
    /// <summary>
    /// Auditing, saving and passing all come from inherited contracts, each closed over
    /// ChargeOffBillInput.
    /// </summary>
    public interface IChargeOffBillAppService : IBillBaseAppService, IBillAuditingAppService<ChargeOffBillInput>, ISaveBillCoreAppProvider<ChargeOffBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<ChargeOffBillInput>
    {
        /// <summary>
        /// 数据加载
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        ChargeOffBillOutput LoadBill(long billNumberID);
    }
}
