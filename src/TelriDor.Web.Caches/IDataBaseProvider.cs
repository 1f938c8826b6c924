using TelriDor.Runtime.Session;

namespace TelriDor.Web.Caches
{
    /// <summary>
    /// 缓存提取读取数据库的接口
    /// </summary>
    public interface IDataBaseProvider
    {
        /// <summary>
        /// 从数据库提取数据
        /// </summary>
        /// <param name="tenantIdInfo">租户ID相关的信息</param>
        /// <returns></returns>
        object Query(IUserContext tenantIdInfo);
    }
}
