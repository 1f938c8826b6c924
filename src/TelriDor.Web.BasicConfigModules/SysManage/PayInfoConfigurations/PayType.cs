namespace TelriDor.Web.BasicConfigModules.SysManage.PayInfoConfigurations
{
    /// <summary>
    /// Values start at 1, so 0 is not a valid pay type.
    /// </summary>
    public enum PayType
    {
        /// <summary>
        /// 支付宝
        /// </summary>
        AliPay = 1,

        /// <summary>
        /// 微信支付
        /// </summary>
        WxPay = 2
    }
}
