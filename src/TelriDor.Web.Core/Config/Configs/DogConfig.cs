/*
 * Holds two software-dog settings: a debug-log flag set to 1 and an empty address.
 */
using System.ComponentModel;
namespace TelriDor.Web.Core.Config.Configs
{
    public class DogConfig
    {
        [DescriptionAttribute("是否写入软件狗调试信息 暂未使用")]
        public int WriteDogLog { get; set; } = 1;

        [DescriptionAttribute("软件狗内部调试地址，为空则为服务器 暂未使用")]
        public string wsd { get; set; } = "";
    }
}
