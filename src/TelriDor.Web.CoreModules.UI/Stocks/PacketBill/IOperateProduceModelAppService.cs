namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
	using TelriDor.Web.Core.Billings;

	/// <summary>
	/// Contract for the assembly/disassembly template service, combining bill saving and licence
	/// identification over OperateProduceModelInput (a template is not audited: no page submits one).
	/// </summary>
	public interface IOperateProduceModelAppService : IBillBaseAppService, ISaveBillCoreAppProvider<OperateProduceModelInput>, ISaveBillProvider, FrameWorks.Runtime.Validation.Licenses.ILicenseIdentifier
    {
		/// <summary>
		/// Neighbouring bill lookup from the given bill number ID; flag selects the direction.
		/// </summary>
		System.Data.DataTable GetLastOrNextBillInfo(long billNumberID, int flag, object pageparam);
    }
}
