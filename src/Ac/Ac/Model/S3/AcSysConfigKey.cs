/*
 * Has no members; its only constructor is public, parameterless and empty.
 */
using Ac.Model.S3;

namespace Ac.Model.S3
{
    /// <summary>
    /// 用户自定义配置信息
    /// </summary>
    public class AcSysConfigKey
    {
        public AcSysConfigKey()
        {

        }
    }
}
