/*
 * Returns the folder that holds this assembly's file, taken from its Location path, so files
 * placed beside it can be found.
 */
using System.IO;

namespace System
{
    /// <summary>
    /// 文件路径工具
    /// </summary>
    public static class FileExtension
    {
        /// <summary>
        /// 当前程序集所在目录
        /// </summary>
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(typeof(FileExtension).Assembly.Location); }
        }
    }
}
