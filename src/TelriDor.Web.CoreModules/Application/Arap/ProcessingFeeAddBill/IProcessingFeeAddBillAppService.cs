/*
 * Contributes one own member for ProcessingFeeAddBill, which loads a ProcessingFeeAddBillOutput by
 * bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill
{
    /// <summary>
    /// Save, pass and auditing come from the Core provider contracts over
    /// ProcessingFeeAddBillInput, alongside base and license.
    /// </summary>
    public interface IProcessingFeeAddBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<ProcessingFeeAddBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<ProcessingFeeAddBillInput>, IBillAuditingAppService<ProcessingFeeAddBillInput>
    {
        /// <summary>
        /// 加载正审核单单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        ProcessingFeeAddBillOutput LoadBill(long billNumberID);
    }
}
