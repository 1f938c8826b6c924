namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypeCategory
{
    /// <summary>
    /// 商品分类应用服务接口
    /// </summary>
    public interface IPtypeCategoryAppService
    {
    }
}
