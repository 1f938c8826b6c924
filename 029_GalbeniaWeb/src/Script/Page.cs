namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page's controller.
    /// </summary>
    public abstract class Page : Controller
    {
    }
}
