using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Department
{
    /// <summary>
    /// 部门领域服务 接口
    /// </summary>
    public interface IDepartmentDomainService
    {
        /// <summary>
        /// 增加部门
        /// </summary>
        /// <param name="entity">待增加的部门数据</param>
        /// <returns></returns>
        int AddDepartment(TB_Bas_Department_Entity entity);
        /// <summary>
        /// 更新部门
        /// </summary>
        /// <param name="entity">待更新的部门数据</param>
        /// <returns></returns>
        int UpdateDepartment(TB_Bas_Department_Entity entity);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">待设置的部门数据</param>
        /// <returns>1：删除成功,0：删除失败</returns>
        int Delete(List<DeleteEntity> entites);
        /// <summary>
        /// 设置部门点启用停用
        /// </summary>
        /// <param name="entites">待设置的部门数据</param>
        /// <returns>1：启用,2：停用</returns>
        int StopOrStop(List<StartOrStopEntity> entites);
        /// <summary>
        /// 获取自定义列值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="list">待删除的部门数据</param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);

        /// <summary>
        /// Returns the department ids under TypeId that have the given start or stop state.
        /// </summary>
        DataTable GetStopOrStartBaseIds(string TypeId, int IsStart);
    }
}
