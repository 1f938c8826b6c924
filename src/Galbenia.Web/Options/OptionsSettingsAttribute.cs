/*
 * Class attribute that Penetrates.GetOptionsConfiguration reads to find an options class's
 * section; PostConfigureAll is a plain flag here.
 */
using System;

namespace Galbenia.Web.Options
{
    /// <summary>
    /// 指定选项类对应的配置节路径
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionsSettingsAttribute : Attribute
    {
        /// <summary>
        /// Path stays null with this constructor, and GetOptionsConfiguration then derives the
        /// section from the class name.
        /// </summary>
        public OptionsSettingsAttribute()
        {
        }

        public OptionsSettingsAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// PostConfigure 作用于全部命名实例
        /// </summary>
        public bool PostConfigureAll { get; set; }
    }
}
