/*
 * Groups user parameter field records by ConfigModelID into a static dictionary shared by every
 * instance, so each construction adds its groups to that one map rather than to the new object.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CommonModules.UserParam
{
    /// <summary>
    /// 参数Dto
    /// </summary>
    public class UserParamDto
    {
        /// <summary>
        /// 用户参数
        /// </summary>
        public static IDictionary<int, List<UserParamFieldDto>> UserParam { set; get; }

        /// <summary>
        /// UserParam方法
        /// </summary>
        /// <param name="userParamFields">userParamFields</param>
        public UserParamDto(List<UserParamFieldDto> userParamFields)
        {
            // Each ConfigModelID becomes one key holding its fields in input order; Add throws
            // when a key is already present, as when building twice from fields with ConfigModelID
            // 5.
            userParamFields.GroupBy(item =>item.ConfigModelID).ToList()
                .ForEach(item => UserParam.Add(item.Key, item.ToList()));
        }
    }
}
