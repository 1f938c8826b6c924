using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Combination
{
    /// <summary>
    /// 组合品模型应用服务 接口
    /// </summary>
    public interface ICombinationProductQueryDomainService
    {
        /// <summary>
        /// 组合品模型批量停用
        /// </summary>
        /// <param name="ids">串联式选中的ID列表</param>
        void CombinationProductBatchStop(string ids);

        /// <summary>
        /// 组合品模型批量启用
        /// </summary>
        /// <param name="ids">串联式选中的ID列表</param>
        void CombinationProductBatchStart(string ids);

        /// <summary>
        /// 组合品模型批量删除
        /// </summary>
        /// <param name="ids">串联式选中的ID列表</param>
        /// <returns>0： 程序异常， 1：成功， 99999：被其他单据引用了</returns>
        int CombinationProductBatchDelete(string ids);

        /// <summary>
        /// 批量审核组合品模型
        /// </summary>
        /// <param name="ids">组合品ID </param>
        /// <returns>执⾏情况结果标识</returns>
        int CombinationProductBatchAudit(string ids);

        /// <summary>
        /// 批量弃审组合品模型
        /// </summary>
        /// <param name="ids">组合品ID </param>
        /// <returns>执⾏情况结果标识</returns>
        int CombinationProductBatchReverseAudit(string ids);
    }
}
