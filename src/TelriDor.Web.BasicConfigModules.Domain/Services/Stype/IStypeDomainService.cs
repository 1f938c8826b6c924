using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using System.Collections.Generic;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Stype
{
    /// <summary>
    /// T类别业务
    /// </summary>
    public interface IStypeDomainService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int AddStype(TB_Bas_Stype_Entity entity);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int UpdateStype(TB_Bas_Stype_Entity entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);

        /// <summary>
        ///  停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStop(List<StartOrStopEntity> entites);

        /// <summary>
        /// T类别级次
        /// </summary>
        /// <param name="id">子节点id</param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);
    }
}
