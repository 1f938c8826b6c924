/*
 * Declares the area service: saving, single and batch deletion, starting or stopping, and reading
 * custom values. Each call takes its own input DTO.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Area
{
	public interface IAreaAppService
	{
		SaveAreaOutput SaveArea(SaveAreaInput dto);
		DeleteAreaOutput DeleteArea(DeleteAreaInput dto);
		int StopOrStart(StartOrStopInput dto);
		/// <summary>
		/// Custom values are looked up by a bare int id.
		/// </summary>
		CustomValueDto GetCustomValueDto(int id);
		/// <summary>
		/// 批量删除
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		List<HashObject> DeleteAll(HashObjectList list);
	}
}
