using Galbenia.Dependency;
using Galbenia.Web.Script;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{

    /// <summary>
    /// 工作中心应用服务接口
    /// </summary>
    public interface IWorkshopAppService : ITransientDependency
    {

        /// <summary>
        /// Saves a work center from the edit request; the response type is the same one returned by
        /// enable and disable, so callers can handle both results the same way.
        /// </summary>
        WorkshopEditResponse EditSave(WorkshopEditRequest request);

        /// <summary>
        /// 获取单条工作中心数据
        /// </summary>
        /// <param name="wid"></param>
        /// <returns></returns>
        object GetWorkshop(int wid);

        /// <summary>
        /// 启用和停用方法
        /// </summary>
        WorkshopEditResponse DoStartStop(WorkshopEditRequest request);

        /// <summary>
        /// 删除工作中心
        /// </summary>
        DeleteWtypeOutput DeleteWtype(DeleteWtypeInput dto);

        /// <summary>
        /// 获取工作中心自定义字段
        /// </summary>
        /// <param name="wid"></param>
        /// <returns></returns>
        Bas_WorkShop_UserDefine_Entity GetWorkshopUserDefine(int wid);

        /// <summary>
        /// 批量删除工作中心
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        List<HashObject> DeleteAllWtype(HashObjectList data);
    }
}
