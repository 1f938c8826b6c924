using Galbenia.Web.Script;

namespace Enterprise.Tests.Galbenia
{
    /// <summary>
    /// The controller of the page Tests/Galbenia/GridTestPage.gspx: a title and a grid's data source.
    /// </summary>
    public class GridTestPage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Title"] = "Lines over " + pageParams.GetValue("minQty", 0);
            var lines = new MemoryPagerDataSourceTests.LineDataSource();
            lines.SetQueryParams(pageParams);
            lines.SetOrders(new[] { new DataOrder("Name", true) });
            Context["Lines"] = lines;
        }
    }

    /// <summary>
    /// A page that needs a login (Tests/Galbenia/LoginTestPage.gspx).
    /// </summary>
    [NeedLogin]
    public class LoginTestPage : Page
    {
    }
}
