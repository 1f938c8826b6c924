/*
 * Declares save, pass and load for PacketBillEntity, plus BindPacketModel, which returns the same
 * output type as LoadBill.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public interface IPacketBillDomainService
    {
        BillHandleResult Save(PacketBillEntity entity);
        BillHandleResult Pass(PacketBillEntity entity);
        PacketBillOutputEntity LoadBill(long billNumberID);
        /// <summary>
        /// BindPacketModel takes a nullable plan quantity, an assembly type and packet model IDs,
        /// with no bill number.
        /// </summary>
        PacketBillOutputEntity BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs);
    }
}
