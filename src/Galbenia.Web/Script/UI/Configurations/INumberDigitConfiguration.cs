using System.Collections.Generic;
using Galbenia.Web.Script.UI.Columns;

namespace Galbenia.Web.Script.UI.Configurations
{
    /// <summary>
    /// 数字列的显示精度配置，由程序注册
    /// </summary>
    public interface INumberDigitConfiguration
    {
        /// <summary>
        /// 按类型名（如 "Total"、"Qty"）的精度
        /// </summary>
        IDictionary<string, NumberDigitEntity> TypeNameList();
    }
}
