/*
 * Printer settings read from GalbeniaConfig. They change only when RereshPrinterConfig runs; until
 * then PrintProductName is null and DirectPrint is true.
 */
using Galbenia.Web.ApplicationConfig;

namespace Galbenia.Web.Printer
{
    /// <summary>
    /// 打印管理器设置，取自 SysConfig.PrinterConfig
    /// </summary>
    public static class PrinterSettings
    {
        /// <summary>
        /// 客户端注册表中打印管理器的名称
        /// </summary>
        public static string PrintProductName { get; private set; }

        /// <summary>
        /// 是否直接打印，false 则弹出打印机选择
        /// </summary>
        public static bool DirectPrint { get; private set; } = true;

        public static void RereshPrinterConfig()
        {
            PrintProductName = GalbeniaConfig.GetConfig<string>("SysConfig.PrinterConfig.PrintProductName", null);
            DirectPrint = GalbeniaConfig.GetConfig<bool>("SysConfig.PrinterConfig.DirectPrint", true);
        }
    }
}
