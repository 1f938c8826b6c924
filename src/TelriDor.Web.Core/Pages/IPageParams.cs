namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// Marks the parameters a page controller takes from its request.
    /// </summary>
    public interface IPageParams
    {
    }
}
