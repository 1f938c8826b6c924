using TelriDor.VelraLia.Descriptor;
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Parser {
    /// <summary>
    /// Api参数解析
    /// </summary>
    public interface IApiParser {

        /// <summary>
        /// 解析调用参数，得到方法描述符
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        ApiMethodDescriptor Parse(ApiParameter parameter);
    }
}
