namespace TelriDor.Web.BillPublicService.Costing
{
    using DbConnection;
    using TelriDor.Web.Models;

    using System.Collections.Generic;


    /// <summary>
    /// The costing steps split out so each stage can be called on its own: load opening data, then
    /// run the stock movements against it. The CostingMethod integer uses 1 for FIFO, 2 for moving
    /// weighted average and 3 for monthly weighted average. Any other value is outside the
    /// documented range.
    /// </summary>
    public interface IComputeGoodsStocks
    {
        /// <summary>
        /// 获取成本初始化数据
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="sid">账套ID</param>
        /// <param name="PTypeList">待核算的商品列表（包含期初时间信息）</param>
        /// <param name="CostingMethod">1:先进先出 2:移动加权 3:月度加权</param>
        List<IniDataEntity> GetIniData(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int CostingMethod, string beginDate);

        /// <summary>
        /// 获取成本初始化数据
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="sid">账套ID</param>
        /// <param name="PTypeList">待核算的商品列表（包含期初时间信息）</param>
        /// <param name="CostingMethod">1:先进先出 2:移动加权 3:月度加权</param>
        List<OriginalIniDataEntity> GetOriginalIniData(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int CostingMethod, string beginDate);

        /// <summary>
        /// 处理往来存货明细
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="sid">账套ID</param>
        /// <param name="billLists">往来存货明细</param>
        /// <param name="IniData">成本初始化数据（已处理转换）</param>
        /// <param name="ptypeinfos">商品核算价格信息</param>
        /// <param name="inoutstockInfos">出入库类型</param>
        /// <param name="costingMethod">核算方式</param>
        /// <param name="originalIniData">初始化明细</param>
        /// <returns>核算数据</returns>
        List<BillDetailEntity> DealGoodsStocks(IDbContext conn, int sid, List<BillDetailEntity> billLists, 
            List<IniDataEntity> IniData,
            List<PTypePriceEntity> ptypeinfos, 
            List<InOutStockEntity> inoutstockInfos,    
            int costingMethod,
            List<OriginalIniDataEntity> originalIniData, 
            CostingInput costingInput);
    }
}
