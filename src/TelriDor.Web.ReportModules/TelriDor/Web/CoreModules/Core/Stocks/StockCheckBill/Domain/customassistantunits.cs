/*
 * Holds one auxiliary unit's identifier, name and conversion rate as settable strings, with no
 * validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using System.Reflection.Emit;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    /// <summary>
    /// The rate is stored as text, so callers must parse it before any arithmetic.
    /// </summary>
    public class customassistantunits
    {
        //辅助计量单位UID
        public string assistantuid { get; set; }
        //辅助计量单位名称
        public string assistantunit { get; set; }
        //换算率
        public string assistantunitrate { get; set; }
    }
}
