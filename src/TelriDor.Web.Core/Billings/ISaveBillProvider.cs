namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Marks a bill service that saves bills.
    /// </summary>
    public interface ISaveBillProvider
    {
    }
}
