using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems
{
    /// <summary>
    /// 自制品检单明细应用服务接口
    /// </summary>
    public interface ISelfMadeQCItemsBillAppService : ISaveBillAppProvider<SelfMadeQCItemsBill_SaveDto>, IBillBaseAppService
    {
        /// <summary>
        /// 自制品检新建时，根据参数（单据类型，单据编码，加工ID），取物料检验项目清单
        /// </summary>
        /// <param name="fromBillNubmerID">源头单据编码</param>
        /// <param name="fromBillType">源头单据类型</param>
        /// <param name="fromBillID">源头单据ID</param>
        /// <param name="pid">源头物料ID</param>
        /// <returns></returns>
        SelfMadeQCItemsBill_LoadBillDto LoadBill(long fromBillNubmerID, int fromBillType, long fromBillID, int pid, int eid);
    }
}
