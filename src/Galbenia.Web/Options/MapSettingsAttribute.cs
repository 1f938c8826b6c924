/*
 * Property attribute holding a path that only the constructor sets; the property can't be changed
 * afterwards.
 */
using System;

namespace Galbenia.Web.Options
{
    /// <summary>
    /// 选项属性取自 选项配置节:Path 的值
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MapSettingsAttribute : Attribute
    {
        public MapSettingsAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
