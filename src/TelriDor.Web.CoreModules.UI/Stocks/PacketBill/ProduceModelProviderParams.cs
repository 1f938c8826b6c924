/*
 * Holds the filter and sort values the production model provider sends to its stored procedure:
 * model name, product id list and an order clause.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 生产型号查询参数
    /// </summary>
    [Serializable]
    public class ProduceModelProviderParams: DataProviderBaseParams
    {
        /// <summary>
        /// 生产型号名称
        /// </summary>
        public string ProduceModelName { get; set; }
        /// <summary>
        /// 产品集
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// Defaults to an empty string, so an empty value is sent unless a caller sets one.
        /// </summary>
        public string OrderBy { get; set; } = "";
    }
}
