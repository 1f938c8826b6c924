namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// Marks a bill's submitted data, which validation turns into a result.
    /// </summary>
    public interface IBillEntityDto
    {
    }
}
