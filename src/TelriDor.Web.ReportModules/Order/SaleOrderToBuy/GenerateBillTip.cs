/*
 * Its initialization only runs the base page setup and adds no context values or web methods.
 */
using Galbenia.Web.Script;
using System.Web;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    /// <summary>
    /// 销售订单生成采购订单进度
    /// </summary>
    public class GenerateBillTip : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
