/*
 * Declares the department service: save, single and batch delete, start or stop, custom values and
 * three read calls. SaveDepartmentInput serves as the request for saving and for every read call.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Department
{
    /// <summary>
    /// 部门服务接口
    /// </summary>
    public interface IDepartmentAppService
    {
        SaveDepartmentOutput SaveDepartment(SaveDepartmentInput dto);

        /// <summary>
        /// Single deletion uses a DTO here, while batch deletion, DeleteAll below, takes a
        /// HashObjectList and returns a list of HashObject.
        /// </summary>
        DeleteDepartmentOutput DeleteDepartment(DeleteDepartmentInput dto);

        int StopOrStart(StartOrStopInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);

        object GetDtypeInfo(SaveDepartmentInput dto);
        List<ApiDepartmentModel> GetDtypeList(SaveDepartmentInput dto);
        /// <summary>
        /// Takes the same input and model type as GetDtypeList and also returns a row count through
        /// CountRows.
        /// </summary>
        List<ApiDepartmentModel> GetApiDtypeList(SaveDepartmentInput dto, out int CountRows);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);
    }
}
