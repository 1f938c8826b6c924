using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Services.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcItem
{
    /// <summary>
    /// 质检项目服务接口
    /// </summary>
    public interface IQcItemAppService : IApplicationService
    {
        #region 基本操作

        /// <summary>
        /// 质检项目新增或编辑
        /// </summary>
        /// <param name="dto">保存质检项目输入信息</param>
        /// <returns>保存质检项目输出信息</returns>
        SaveQcItemOutput SaveQcItem(SaveQcItemInput dto);

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="list">质检项目删除集</param>
        /// <returns>质检项目是否删除且返回大于0的小类数量.</returns>
        List<HashObject> DeleteAll(HashObjectList list);

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="list">质检项目删除集</param>
        /// <returns>质检项目是否删除且返回大于0的小类数量.</returns>
        List<HashObject> DeleteAll(List<HashObject> list);

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="dto">质检项目删除输入信息</param>
        /// <returns>质检项目管理删除输出信息</returns>
        DeleteQcItemOutput DeleteQcItem(DeleteQcItemInput dto);

        /// <summary>
        /// 质检项目管理启用/停用
        /// </summary>
        /// <param name="dto">质检项目管理启用/停用输入信息</param>
        /// <returns>是否成功</returns>
        int StopOrStart(QcItemStartOrStopInput dto);

        #endregion

        #region 其他操作

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="dto">质检项目-批量修改输入</param>
        /// <returns>结果信息：集合</returns>
        [IgnoreValidation]
        ResultInfo BatchModify(BatchModifyDto dto);

        /// <summary>
        /// 自定义列管理
        /// </summary>
        /// <param name="id">记录标识</param>
        /// <returns>自定义列代表输出</returns>
        CustomValueDto GetCustomValueDto(int id);

        /// <summary>
        /// 自定义列管理(扩展)
        /// </summary>
        /// <param name="field">自定义列标识(字段备注)</param>
        /// <returns>自定义列代表输出</returns>
        string GetCustomValueData(string field);

        #endregion
    }
}
