/*
 * Has one own member for GatherReduceBill, which loads a GatherReduceBillOutput by bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill
{
    /// <summary>
    /// Unlike most services in this set, it lists no IBillBaseAppService among its direct bases.
    /// Its direct contracts are auditing, Core save, pass and license over GatherReduceBillInput.
    /// </summary>
    public interface IGatherReduceBillAppService : IBillAuditingAppService<GatherReduceBillInput>, ISaveBillCoreAppProvider<GatherReduceBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<GatherReduceBillInput>
    {
        /// <summary>
        /// 加载操作
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        GatherReduceBillOutput LoadBill(long billNumberID);
    }
}
