namespace TelriDor.Web.BasicConfigModules.Application.Services.Common
{
    /// <summary>
    /// 应用服务接口(基本资料的应用服务接口由此派生)
    /// </summary>
    public interface IApplicationService
    {
    }
}
