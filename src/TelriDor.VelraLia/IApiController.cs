using TelriDor.VelraLia.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace TelriDor.VelraLia {
    /// <summary>
    /// Api调用程序的接口
    /// </summary>
    interface IApiController {

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        Dto.ExecuteResult Invoke(Dto.ApiParameter apiParameter);

    }
}
