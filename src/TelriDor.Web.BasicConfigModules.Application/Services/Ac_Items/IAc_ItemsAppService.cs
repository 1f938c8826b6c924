using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items
{
	/// <summary>
	/// Service contract for accounting items: saving, enabling, disabling or deleting them one at a
	/// time or in batches, and list queries.
	/// </summary>
	public interface IAc_ItemsAppService
	{
		/// <summary>
		/// 保存科目
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		SaveAcItemsOutput SaveAcItems(SaveAcItemsInput dto);


		/// <summary>
		/// 启用或停用或删除科目
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		int StopOrStartOrDelete(StartOrStopOrDeleteInput dto);

		/// <summary>
		/// 批量删除
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		List<HashObject> DeleteAll(HashObjectList list);

		/// <summary>
		/// Takes the same input type as SaveAcItems, so any filter fields the query reads have to
		/// be set on that save input.
		/// </summary>
		List<ApiAc_ItemsModel> GetAcItemsList(SaveAcItemsInput dto);

		/// <summary>
		/// 获取api科目列表
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		List<ApiAc_ItemsModel> GetApiAcItemsList(SaveAcItemsInput dto, out int CountRows);

		/// <summary>
		/// 获取mq科目列表
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		List<ApiAc_ItemsModel> GetAcSubjectList(SaveAcItemsInput dto);

		/// <summary>
		/// IsDelete defaults to false, so a caller that leaves it out gets the non-delete lookup.
		/// </summary>
		List<int> GetAcItemstypeId(List<StartOrStopEntity> entites, bool IsDelete = false);

		/// <summary>
		/// The status argument chooses whether the whole list is enabled or disabled.
		/// </summary>
		List<HashObject> BatchStopOrStart(List<HashObject> datalist, int status);
	}
}
