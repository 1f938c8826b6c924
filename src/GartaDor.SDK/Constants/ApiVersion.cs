namespace GartaDor.SDK.Constants
{
    /// <summary>
    /// 返回（调用）的API版本
    /// </summary>
    public static class ApiVersion
    {
        /// <summary>
        /// 同步产品至服务器
        /// </summary>
        public const string V30 = "3.0";

        /// <summary>
        /// 与服务器的交互
        /// 同步产品至服务器
        /// 添加离线编码方式
        /// </summary>
        public const string V20 = "2.0";
        /// <summary>
        /// 服务器端应用1.0通讯版本
        /// </summary>
        public const string V10 = "1.0";
    }
}
