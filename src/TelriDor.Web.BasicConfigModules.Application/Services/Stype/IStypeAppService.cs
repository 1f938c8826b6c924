using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stype
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public interface IStypeAppService
    {
        /// <summary>
        /// 保存服务类型
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SaveStypeOutput SaveStype(SaveStypeInput dto);

        /// <summary>
        /// 删除服务类型
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        DeleteStypeOutput DeleteStype(DeleteStypeInput dto);

        /// <summary>
        /// One input decides whether the service type is enabled or disabled.
        /// </summary>
        int StopOrStart(StartOrStopInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);
    }
}
