using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcOption;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.QcOption
{
    /// <summary>
    /// 质检方案数据仓储接口
    /// </summary>
    public interface IQcOptionRepository : IRepository<TB_Bas_QcOption_Entity>
    {
    }
}
