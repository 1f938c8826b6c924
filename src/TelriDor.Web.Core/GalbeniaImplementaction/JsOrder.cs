/*
 * Holds a script URI together with its load order, which defaults to JsLoadOrder.After.
 */
namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public class JsOrder
    {
        public JsOrder()
        {
            this.Order = JsLoadOrder.After;
        }
        public JsLoadOrder Order { get; set; }
        public string JsUri { get; set; }
    }
}
