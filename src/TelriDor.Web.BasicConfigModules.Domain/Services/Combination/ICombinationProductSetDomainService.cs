using TelriDor.Web.BasicConfigModules.Base.Combination.Dto;
using TelriDor.Web.BasicConfigModules.Domain.Model.Combination;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Combination
{
    /// <summary>
    /// 组合品模型设置应用服务 接口
    /// </summary>
    public interface ICombinationProductSetDomainService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="obj">组合品模型输入实体数据</param>
        /// <returns>输出结果</returns>
        BillHandleResult Save(CombinationProductInputEntity obj);

        /// <summary>
        /// 加载组合品模型
        /// </summary>
        /// <param name="CombinModelID">组合品模型主键</param>
        /// <returns>组合品模型信息实体</returns>
        CombinationProductSetOutputEntity Load(int CombinModelID);
    }
}
