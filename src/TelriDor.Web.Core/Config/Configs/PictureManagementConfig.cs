/*
 * Holds the picture width and height for picture management, both 55 by default.
 */
using System.ComponentModel;

namespace TelriDor.Web.Core.Config.Configs
{
    public class PictureManagementConfig
    {
        [DescriptionAttribute("图片宽度")]
        public int PicWidth { get; set; } = 55;

        [DescriptionAttribute("图片长度")]
        public int PicHeight { get; set; } = 55;

    }
}
