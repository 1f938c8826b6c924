/*
 * Exposes one own member for ProcessingFeeReduceBill, which loads a ProcessingFeeReduceBillOutput
 * by bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill
{
    /// <summary>
    /// Its inherited contracts match the ProcessingFeeAddBill service one for one, closed over
    /// ProcessingFeeReduceBillInput instead.
    /// </summary>
    public interface IProcessingFeeReduceBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<ProcessingFeeReduceBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<ProcessingFeeReduceBillInput>, IBillAuditingAppService<ProcessingFeeReduceBillInput>
    {
        /// <summary>
        /// 加载正加工费冲减单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        ProcessingFeeReduceBillOutput LoadBill(long billNumberID);
    }
}
