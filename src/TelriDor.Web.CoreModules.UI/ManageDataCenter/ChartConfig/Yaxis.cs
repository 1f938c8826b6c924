/*
 * A value and display-text pair, such as one y-axis choice.
 */
namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    public class Yaxis
    {
        public string DataValue { set; get; }

        public string DataText { set; get; }
    }
}
