using Models;
using Ac.Model.Enum;

namespace Ac.IBusiness.BasicSet.BaseInfo
{
    /// <summary>
    /// 账户操作服务
    /// </summary>
    public interface IBackAccountService
    {
        /// <summary>
        /// 【账户处理】添加账户自动增加往来账户项目
        /// </summary>
        /// <param name="atype">科目编号</param>
        /// <returns></returns>
        ObjResult<bool> DataProcessing(int atype);

        /// <summary>
        /// 【科目】添加账户自动增加对应往来账户类型项目
        /// </summary>
        /// <param name="atype">科目编号</param>
        /// <returns></returns>
        ObjResult<bool> ProcessCashProjectItem(int atype);
    }
}
