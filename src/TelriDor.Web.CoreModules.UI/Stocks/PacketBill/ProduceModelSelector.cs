/*
 * Page controller for choosing a production model. After base initialization it copies the model
 * name and product ids from the page parameters into a new provider and stores it in the context
 * under "selectProduceModel". OrderBy is not copied, so it keeps its empty default.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 生产型号选择控制器
    /// </summary>
    public class ProduceModelSelector : ParamsPagerController<ProduceModelSelectorParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            var queryParams = new ProduceModelProviderParams()
            {
                ProduceModelName = base.pageParams.ProduceModelName,
                PIDs=base.pageParams.PIDs
            };
            Context["selectProduceModel"] = new ProduceModelProvider(queryParams);
        }
    }
}
