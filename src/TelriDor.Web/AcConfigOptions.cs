/*
 * Options type bound through the configurable-options mechanism, holding a test switch that starts
 * off and a source-type string.
 */
using Galbenia.Web.Options;

namespace TelriDor.Web
{
    public class AcConfigOptions : IConfigurableOptions
    {
        /// <summary>
        /// 手动开启测试标志（仅开发/调试时使用）
        /// </summary>
        public bool IsAcTest { get; set; } = false;
        public string AcSourceType { get; set; }
    }
}
