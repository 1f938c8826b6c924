using System;

namespace Galbenia.Web.Options
{
    /// <summary>
    /// 指定选项类对应的配置节路径
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionsSettingsAttribute : Attribute
    {
        public OptionsSettingsAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
