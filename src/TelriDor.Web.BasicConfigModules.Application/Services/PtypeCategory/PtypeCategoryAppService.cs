/*
 * Provides the product-category application service, which receives the category domain service
 * through its constructor and exposes it, along with a logger that defaults to IocInstance.Log; it
 * defines no operations of its own.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Domain.Services.PtypeCategory;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypeCategory
{
    /// <summary>
    /// 商品分类
    /// </summary>
    public class PtypeCategoryAppService : IPtypeCategoryAppService, ITransientDependency
    {
        public IPtypeCategoryDomainService PtypeCategoryDomainService { get; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        public PtypeCategoryAppService(IPtypeCategoryDomainService ptypeCategoryDomainService)
        {
            this.PtypeCategoryDomainService = ptypeCategoryDomainService;
        }
    }
}
