using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Etype
{
    /// <summary>
    /// 经手人类型库 领域服务 接口
    /// </summary>
    public interface IETypeDomainService
    {
        /// <summary>
        /// 增加经手人
        /// </summary>
        /// <param name="entity">待增加的经手人数据</param>
        /// <returns></returns>
        int AddEtype(TB_Bas_Employee_Entity entity);
        /// <summary>
        /// 更新经手人
        /// </summary>
        /// <param name="entity">待更新的经手人数据</param>
        /// <returns></returns>
        int UpdateEtype(TB_Bas_Employee_Entity entity);
        /// <summary>
        /// 删除经手人
        /// </summary>
        /// <param name="entites"></param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);
        /// <summary>
        /// 删除经手人
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);
        /// <summary>
        /// Starts or stops the listed employees, each entity carrying its own target state.
        /// </summary>
        int StopOrStop(List<StartOrStopEntity> entites);
        /// <summary>
        /// 获取自定义列值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);

        /// <summary>
        /// Returns the employee ids under TypeId that have the given start or stop state.
        /// </summary>
        DataTable GetStopOrStartBaseIds(string TypeId, int IsStart);
    }
}
