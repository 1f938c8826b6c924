/*
 * Declares the warehouse service: save, single and batch delete, start or stop, custom values, a
 * negative-stock change, read queries and id lookup from DeleteEntity lists. SaveStockInput is the
 * request for saving and every read call.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stock
{
    /// <summary>
    /// 仓库服务接口
    /// </summary>
    public interface IStockAppService
    {
        SaveStockOutput SaveStock(SaveStockInput dto);

        DeleteStockOutput DeleteStock(DeleteStockInput dto);

        int StopOrStart(StartOrStopInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);

        /// <summary>
        /// Reports its outcome as a bool.
        /// </summary>
        bool DoNegativeStockChange(NegativeStockDto dto);

      
        /// <summary>
        /// Returns IHashObject rather than a model DTO.
        /// </summary>
        IHashObject GetKtypeInfo(SaveStockInput dto);
        List<ApiStockModel> GetKtypeList(SaveStockInput dto);
        /// <summary>
        /// Takes the same input and model as GetKtypeList and also gives back a row count through
        /// CountRows.
        /// </summary>
        List<ApiStockModel> GetApiKtypeList(SaveStockInput dto, out int CountRows);
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);

        /// <summary>
        /// IsDelete defaults to false, so callers that omit it get the non-delete form of the
        /// lookup.
        /// </summary>
        List<int> GetStockIds(List<DeleteEntity> entites, bool IsDelete = false);
    }
}
