namespace Galbenia.Common
{
    /// <summary>
    /// 运行环境信息
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 程序内容根目录
        /// </summary>
        public static string AppBasePath { get; set; }
    }
}
