namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// The request of a call-up of source bills, that a call-up data provider is built with.
    /// </summary>
    public interface ICallUpSourceBillInput
    {
    }
}
