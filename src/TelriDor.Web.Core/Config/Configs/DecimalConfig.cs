using System.ComponentModel;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Config.Configs
{
    /// <summary>
    /// Each value is pushed into Galbenia Settings by its own key handler, so a change takes effect
    /// only when that key's event is invoked.
    /// </summary>
    public class DecimalConfig
    {
        /// <summary>
        /// 小数整数部分最大长度
        /// </summary>
        [DescriptionAttribute("Decimal整数部分最大长度")]
        public int DecimalIntDigits { get; set; } = 8;

        /// <summary>
        /// 数值精度
        /// </summary>
        [DescriptionAttribute("Decimal数值精度")]
        public int DecimalPrecision { get; set; } = 17;

        /// <summary>
        /// 小数最大长度
        /// </summary>
        [DescriptionAttribute("Decimal小数部分最大长度")]
        public int DecimalScale { get; set; } = 8;

    }
}
