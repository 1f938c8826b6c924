namespace TelriDor.Web.DataValidate.Interfaces
{
    /// <summary>
    /// Marks page parameters that are admitted to validation.
    /// </summary>
    public interface IRequestParams
    {
    }
}
