/*
 * Declares the service contract for packet conversion bills, combining the shared bill, save,
 * pass, auditing and license interfaces typed to PacketBillInput. It adds a loader by id, a
 * RedWord call with an optional skipconfirm flag, and BindPacketModel, which returns a
 * PacketBillOutput.
 */
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill
{
    /// <summary>
    /// 包装转换单
    /// </summary>
    public interface IPacketBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PacketBillInput>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, IPassBillCoreAppProvider<PacketBillInput>, IPassBillProvider, IBillAuditingAppService<PacketBillInput>
    {
        /// <summary>
        /// Loads by bill number id only; unlike the other-in and other-out loaders, it takes no
        /// bill type.
        /// </summary>
        PacketBillOutput LoadBill(long billnumberId);

        /// <summary>
        /// 包装转换反审
        /// </summary>
        /// <param name="skipconfirm">弹框提示时是否跳过弹框
        /// skipconfirm为true则跳过
        /// </param>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Returns a PacketBillOutput for a planned quantity that may be null, an int assembly type
        /// and a list of packet model ids.
        /// </summary>
        PacketBillOutput BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs);
    }
}
