/*
 * Domain contract for saving an OperateProduceModelEntity and fetching bill info as a DataTable by
 * billNumberID and flag.
 */
namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
	using TelriDor.Web.Core.Billings;

    public interface IOperateProduceModelDomainService
    {
        BillHandleResult Save(OperateProduceModelEntity entity);
		System.Data.DataTable GetLastOrNextBillInfo(long billNumberID, int flag, object pageparam);
    }
}
