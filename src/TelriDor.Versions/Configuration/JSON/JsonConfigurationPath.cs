/*
 * Holds a folder and a file name, which JsonConfigurationProvider.AddJsonFiles combines to read
 * and cache one JSON file.
 */
using System.IO;

namespace TelriDor.Versions.Configuration.JSON
{
    /// <summary>
    /// Json 配置文件地址
    /// </summary>
    public class JsonConfigurationPath
    {
        public string Path { get; }
        public string FileName { get; }

        public JsonConfigurationPath(string path, string fileName)
        {
            Path = path;
            FileName = fileName;
        }
    }
}
