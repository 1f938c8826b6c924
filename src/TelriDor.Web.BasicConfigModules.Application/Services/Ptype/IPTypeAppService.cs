using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Ptype
{
    /// <summary>
    /// 商品服务接口
    /// </summary>
    public interface IPTypeAppService
    {
        /// <summary>
        /// Service contract for products: save, delete, enable or disable, batch switches, batch
        /// edits, ordering, images, units, stock and list queries.
        /// </summary>
        SavePtypeOutput SavePtype(SavePtypeInput dto);

        /// <summary>
        /// Single delete returns an output object; DeleteAll below works on a plain List of
        /// HashObject.
        /// </summary>
        DeletePtypeOut DeletePtype(DeletePtypeInput dto);

        /// <summary>
        /// This controls the buy switch, which is separate from enabling or disabling the product
        /// in StopOrStart.
        /// </summary>
        int StopOrStartBuy(StartOrStopBuyInput dto);

        /// <summary>
        /// Unlike the other contracts, this returns an output object instead of an int.
        /// </summary>
        StartOrStopOutput StopOrStart(StartOrStopInput dto);
        /// <summary>
        /// 批量启用商品编码
        /// </summary>
        /// <returns></returns>
        BatchHandleOutput BatchStartGoodsNumber(BatchHandleInput dto);

        /// <summary>
        /// 批量打开来往码
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        BatchHandleOutput BatchStartEntryCode(BatchHandleInput dto);

        /// <summary>
        /// 批量开启序列号开关
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        BatchHandleOutput BatchStartForceSerial(BatchHandleInput dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);

        /// <summary>
        /// 商品批量修改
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

        /// <summary>
        /// 批量修改排序值
        /// </summary>
        /// <returns></returns>
        int SaveOrder(List<PTypeOrderInput> dto);

        /// <summary>
        /// Returns object, so the shape of the result is not fixed by the contract.
        /// </summary>
        object GetPtypeInfo(SavePtypeInput dto);

        /// <summary>
        /// 获取商品的图片文件Id
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        List<BaseImageOutput> GetPtypeImage(PtypeImageInput dto);

        /// <summary>
        /// intRowCount is returned through the out parameter together with the list of products.
        /// </summary>
        List<ApiPtypeModel> GetPtypeList(SavePtypeInput dto, out int intRowCount);

        /// <summary>
        /// 获取商品单位列表
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        List<ApiPtypeUnitOutput> GetPtypeUnitList(PtypeUnitInput dto);

        /// <summary>
        /// Returns stock rows for the products picked by the input.
        /// </summary>
        List<ApiPtypeStockOutput> GetPtypeStockList(PtypeStockInput dto);

        /// <summary>
        /// IsDelete defaults to false when the caller leaves it out.
        /// </summary>
        List<int> GetPtypeId(List<DeleteEntity> entites, bool IsDelete = false);
    }
}
