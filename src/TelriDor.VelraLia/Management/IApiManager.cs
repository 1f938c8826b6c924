using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Management {
    /// <summary>
    /// Api服务管理
    /// </summary>
    public interface IApiManager {

        /// <summary>
        /// 按服务名称获取服务描述符
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        ServiceDescriptor GetServiceDescriptor(string serviceName);
    }
}
