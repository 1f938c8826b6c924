using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcItem
{
	/// <summary>
	/// Service contract for quality-check items. It has two DeleteAll overloads, one taking
	/// HashObjectList and one taking List of HashObject.
	/// </summary>
	public interface IQcItemAppService
	{
		/// <summary>
		/// Saving returns an output object that callers should check for the result.
		/// </summary>
		SaveQcItemOutput SaveQcItem(SaveQcItemInput dto);

		/// <summary>
		/// Single delete returns an output object; the batch overloads return hash objects.
		/// </summary>
		DeleteQcItemOutput DeleteQcItem(DeleteQcItemInput dto);

		/// <summary>
        /// 启用或停用
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
		int StopOrStart(QcItemStartOrStopInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		CustomValueDto GetCustomValueDto(int id);

		/// <summary>
        /// 获取自定义项的值，前台用于赋值给下拉菜单,数据格式为{value:'',text:''（and分隔）}
        /// </summary>
        /// <param name="field">自定义项名称</param>
        /// <returns></returns>
		string GetCustomValueData(string field);
		
		/// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
		List<HashObject> DeleteAll(HashObjectList list);

		    /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        TelriDor.ResultInfo BatchModify(BatchModifyDto dto);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(List<HashObject> list);
		
	}
}
