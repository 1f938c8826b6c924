/*
 * Holds printer-manager settings. PrintProductName and DirectPrint are handler keys in AppConfig
 * that both call PrinterSettings.RereshPrinterConfig, while Type has no built-in handler.
 */
using System.ComponentModel;
namespace TelriDor.Web.Core.Config.Configs
{
    public class PrinterConfig
    {
        /// <summary>
        /// 打印管理器类型GM
        /// </summary>
        [DescriptionAttribute("打印管理器类型GM 暂未使用")]
        public string Type { get; set; } = "GM";
        /// <summary>
        ///  客户端注册表中打印管理器的名称 JalviTecPrint,如果在同时存在多个打印管理器的情况下有效
        /// </summary>
        [DescriptionAttribute("客户端注册表中打印管理器的名称 JalviTecPrint,如果在同时存在多个打印管理器的情况下有效")]
        public string PrintProductName { get; set; } = "JalviTecPrint";

        /// <summary>
        /// 打印管理器默认是否直接打印,false则会弹出打印机选择
        /// </summary>
        [DescriptionAttribute("打印管理器默认是否直接打印,false则会弹出打印机选择")]
        public bool DirectPrint { get; set; } = true;
    }
}
