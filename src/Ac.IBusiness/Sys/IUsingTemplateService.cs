using Ac.Model.BaseInfo;

namespace Ac.IBusiness.Sys
{
    /// <summary>
    /// 凭证模板操作
    /// </summary>
    public interface IUsingTemplateService
    {
        /// <summary>
        /// 操作利润表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        ObjResult<bool> Profit(UsingTemplate_Dto par);

        /// <summary>
        /// 操作余额表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        ObjResult<bool> Balance(UsingTemplate_Dto par);
    }
}
