namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page that answers with a file's content instead of HTML: its Initialize writes the content
    /// to the Response and ends the page (End), so nothing is rendered after it.
    /// </summary>
    public abstract class FileContent : Controller
    {
    }
}
