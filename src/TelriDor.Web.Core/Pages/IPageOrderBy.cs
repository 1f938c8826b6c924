/*
 * Holds a settable sort expression string for a page.
 */
namespace TelriDor.Web.Core.Pages
{
    public interface IPageOrderBy
    {
        string OrderBy { get; set; }
    }
}
