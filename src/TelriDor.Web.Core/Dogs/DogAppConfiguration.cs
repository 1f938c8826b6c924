/*
 * Provides the IDogAppConfiguration value whose ProductTag is set once, in the constructor, from
 * the text of VersionInfo.ProductTag, and stays open to later reassignment.
 */
using Galbenia.Dependency;
using TelriDor.Versions;

namespace TelriDor.Web.Core.Dogs
{
    /// <summary>
    /// 狗配置实现类
    /// </summary>
    public class DogAppConfiguration : IDogAppConfiguration, ITransientDependency
    {
        public DogAppConfiguration()
        {
            ProductTag = VersionInfo.ProductTag.ToString();
        }
        /// <summary>
        /// 获取或设置产品标识
        /// </summary>
        public string ProductTag { get; set; }
    }
}
