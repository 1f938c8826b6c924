/*
 * Exposes one own member for QC items bills, which loads a BuyQCItemsBillOutput from a source bill
 * identified by bill number id, an int bill type, bill id and an int named pid.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill
{
    /// <summary>
    /// Save, base and license contracts are inherited, with BuyQCItemsBillInput as the save type.
    /// </summary>
    public interface IBuyQCItemsBillAppService : IBillBaseAppService, ISaveBillAppProvider<BuyQCItemsBillInput>, ILicenseIdentifier
    {
        /// <summary>
        /// 加载质检单
        /// </summary>
        /// <param name="fromBillNubmerID"></param>
        /// <param name="fromBillType"></param>
        /// <param name="fromBillID"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        BuyQCItemsBillOutput LoadBill(long fromBillNubmerID,int fromBillType,long fromBillID, int pid);
    }
}
