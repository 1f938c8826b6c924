namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// 数值列的小数位设置
    /// </summary>
    public class FxNumberColumnDigitConfigModel
    {
        /// <summary>
        /// 小数位数
        /// </summary>
        public int Digits { get; set; }

        /// <summary>
        /// 是否补零
        /// </summary>
        public bool SupplyZero { get; set; }
    }
}
