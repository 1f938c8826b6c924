namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
	using TelriDor.Web.Core.Billings;

	/// <summary>
	/// Contract for the assembly/disassembly bill service, combining bill saving, licence
	/// identification and bill auditing over OperateProduceModelInput.
	/// </summary>
	public interface IOperateProduceModelAppService : IBillBaseAppService, ISaveBillCoreAppProvider<OperateProduceModelInput>, ISaveBillProvider, FrameWorks.Runtime.Validation.Licenses.ILicenseIdentifier, Core.Billings.IBillAuditingAppService<OperateProduceModelInput>
    {
		/// <summary>
		/// Neighbouring bill lookup from the given bill number ID; flag selects the direction.
		/// </summary>
		System.Data.DataTable GetLastOrNextBillInfo(long billNumberID, int flag, object pageparam);
    }
}
