/*
 * Page whose initialization only runs the base page's initialization.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Grid;

public class FindColumnCaption : Page
{
    public override void Initialize()
    {
        base.Initialize();

    }
}
