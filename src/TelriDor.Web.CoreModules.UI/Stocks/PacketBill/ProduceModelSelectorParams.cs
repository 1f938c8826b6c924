/*
 * Request parameters for the production model selector page; both values are copied unchanged into
 * the provider's query parameters.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 生产型号选择参数
    /// </summary>
    [Serializable]
    public class ProduceModelSelectorParams :PageBaseParams
    {
       /// <summary>
       /// 生产型号名称
       /// </summary>
       public string ProduceModelName { get; set; }
       public string PIDs { get; set; }

    }
}
