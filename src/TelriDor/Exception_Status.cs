namespace TelriDor
{
    /// <summary>
    /// 异常状态
    /// </summary>
    public enum Exception_Status
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS = 0,

        /// <summary>
        /// Error is -1 and the other failures are large negatives. SUCCESS, at 0, is the default
        /// value.
        /// </summary>
        Error = -1,

        /// <summary>
        /// 加载配置错误
        /// </summary>
        LoadConfigEx = -1000,

        /// <summary>
        /// 加载皮肤信息异常
        /// </summary>
        LoadSkinEx = -1001,

        /// <summary>
        /// 未知错误
        /// </summary>
        UnknownEx = -9999,

        /// <summary>
        /// 系统致命错误
        /// </summary>
        FatalEx = -8888,

        /// <summary>
        /// 创建文件夹出错 (ConnectionUtils)
        /// </summary>
        创建文件夹出错
    }
}
