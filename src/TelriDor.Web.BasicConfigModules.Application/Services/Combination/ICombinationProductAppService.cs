using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.BasicConfigModules.Base.Combination.Dto;
using TelriDor.Web.Core.Billings;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Combination
{
    /// <summary>
    /// 组合商品设置
    /// </summary>
    public interface ICombinationProductSetAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        BillResultOutput Save(CombinationProductInput obj);

        /// <summary>
        /// 加载组合商品
        /// </summary>
        /// <param name="CombinModelID"></param>
        /// <returns></returns>
        CombinationProductSetOutput Load(int CombinModelID);
    }

    /// <summary>
    /// 组合商品查询
    /// </summary>
    public interface ICombinationProductQueryAppService
    {
        /// <summary>
        /// 批量停用
        /// </summary>
        /// <param name="ids"></param>
        void CombinationProductBatchStop(string ids);

        /// <summary>
        /// 批量启用
        /// </summary>
        /// <param name="ids"></param>
        void CombinationProductBatchStart(string ids);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        int CombinationProductBatchDelete(string ids);

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        int CombinationProductBatchAudit(string ids);

        /// <summary>
        /// 批量反审核
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        int CombinationProductBatchReverseAudit(string ids);
    }

}
