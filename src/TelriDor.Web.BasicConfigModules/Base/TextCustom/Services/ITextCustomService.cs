/*
 * Contract for deleting and saving custom text records, resolved through the module's dependency
 * provider by the edit page.
 */
using Galbenia.Web.Script;
using Galbenia.Dependency;

using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.TextCustom.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom.Services
{
    /// <summary>
    /// 文本自定义服务管理接口
    /// </summary>
    public interface ITextCustomService
    {
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id">主键</param>
        /// <returns>影响行数</returns>
        int Delete(long id);

        /// <summary>
        /// Adds or modifies one record from dto and returns the stored procedure's return value.
        /// </summary>
        int EditOrAdd(TextCustomDto dto);
    }

}
