using System.ComponentModel;
namespace TelriDor.Web.Core.Config.Configs
{
    public class GalbeniaConrolConfig
    {
        /// <summary>
        /// In seconds; copied to the Galbenia Settings through its DefaultTipsTimer handler.
        /// </summary>
        [DescriptionAttribute("showtips默认显示时间，单位：秒")]
        public int DefaultTipsTimer { get; set; } = 3;

		[DescriptionAttribute("grid默认显示条数")]
		public int DefaultRowCount { get; set; } = 20;
    }
}
