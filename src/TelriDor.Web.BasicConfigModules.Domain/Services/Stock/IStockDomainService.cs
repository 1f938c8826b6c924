using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Stock
{
    /// <summary>
    /// 仓库业务
    /// </summary>
    public interface IStockDomainService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int AddStock(TB_Bas_Stock_Entity entity);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int UpdateStock(TB_Bas_Stock_Entity entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);

        /// <summary>
        ///  停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStop(List<StartOrStopEntity> entites);

        /// <summary>
        /// K仓库级次
        /// </summary>
        /// <param name="id">自定义级次</param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);
        /// <summary>
        /// Changes the negative stock setting described by the entity; the return value reports
        /// whether the change went through.
        /// </summary>
        bool DoNegativeStockChange(NegativeStockEntity entity);
        /// <summary>
        /// 根据KID 获取K仓库的信息
        /// </summary>
        /// <param name="KID">仓库ID</param>
        /// <returns></returns>
        IHashObject GetKtypeInfo(int KID);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list">仓库批量删除的实体组</param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);

        /// <summary>
        /// 批量维护查询出商品的BaseId
        /// </summary>
        /// <param name="TypeId">商品编号</param>
        /// <param name="IsStart">批量操作的 启用停用状态</param>
        /// <returns></returns>
        System.Data.DataTable GetStopOrStartBaseIds(string TypeId, int IsStart);
    }
}
