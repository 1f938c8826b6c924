using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 时间转为Unix时间戳（秒）
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns>时间戳</returns>
        public static long ConvertDateTimeInt(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
