namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Marks a bill service (save, load, pass or audit provider) of one bill type.
    /// </summary>
    public interface IBillProvider
    {
    }
}
