using System;

namespace GartaDor.SDK
{
    /// <summary>
    /// Groups the app credentials, a timestamp and the base address. Every member is settable, so
    /// values can change after creation.
    /// </summary>
    public interface IEntitySecurity
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        string AppID { get; set; }
        /// <summary>
        /// API交互KEY
        /// </summary>
        string AppKey { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        string AppSecret { get; set; }
        /// <summary>
        /// 当前系统时间
        /// </summary>
        DateTime timestamp { get; set; }
        /// <summary>
        /// 基地址
        /// </summary>
        string BaseUri { get; set; }
    }
}
