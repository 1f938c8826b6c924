namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Marks a bill service that passes (posts) bills.
    /// </summary>
    public interface IPassBillProvider
    {
    }
}
