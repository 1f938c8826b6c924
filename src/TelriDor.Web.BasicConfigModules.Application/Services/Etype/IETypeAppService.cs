/*
 * Declares the employee service: save, single and batch delete, start or stop, custom values and
 * read queries. SaveEtypeInput is the request shape for saving, info and both list calls.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Etype;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Etype
{
    /// <summary>
    /// 员工服务接口
    /// </summary>
    public interface IETypeAppService
    {
        SaveEtypeOutput SaveEtype(SaveEtypeInput dto);

        DeleteEtypeOutput DeleteEtype(DeleteEtypeInput dto);

        /// <summary>
        /// The result is an int, not a DTO.
        /// </summary>
        int StopOrStart(StartOrStopInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);

        object GetEtypeInfo(SaveEtypeInput dto);
        List<ApiEtypeModel> GetEtypeList(SaveEtypeInput dto);
        /// <summary>
        /// Takes the same input and model as GetEtypeList and also gives back a row count through
        /// CountRows.
        /// </summary>
        List<ApiEtypeModel> GetApiEtypeList(SaveEtypeInput dto, out int CountRows);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);
    }
}
