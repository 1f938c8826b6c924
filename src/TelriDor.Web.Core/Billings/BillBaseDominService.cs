/*
 * Base for the bill domain services. It holds the dog app service passed in and provides an
 * AutoMapper setup helper whose maps skip null and empty-string source values.
 */
using AutoMapper;
using AutoMapper.Internal;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 单据领域服务
    /// </summary>
    public abstract class BillBaseDominService
    {
        protected IDogsAppService dog { get; set; }

        public BillBaseDominService(IDogsAppService dogServcie)
        {
            dog = dogServcie;
        }

        /// <summary>
        /// 映射设置：只拷贝既不为 null 也不为空字符串的源成员，其余目标成员保留原值
        /// </summary>
        protected static void NoneNullOrEmptyCheck(IMapperConfigurationExpression configuration)
        {
            // The condition covers every member of every map in the configuration. Value-type
            // members are boxed, so 0 or false still copy. Only an exact empty string is skipped,
            // so " " overwrites the destination.
            configuration.Internal().ForAllMaps((typeMap, map) => map.ForAllMembers(member => member.Condition((source, destination, sourceMember) => sourceMember != null && !(sourceMember is string text && text.Length == 0))));
        }
    }
}
