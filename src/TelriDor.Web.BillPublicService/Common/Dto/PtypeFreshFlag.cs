namespace TelriDor.Web.BillPublicService.Common.Dto
{
    using Galbenia.Web.Ajax;

    /// <summary>
    /// 查找商品信息时候获取部分数据标识
    /// </summary>
    [WebType]
    public enum PtypeFreshFlag
    {
        /// <summary>
        /// 0-不更新任何数据
        /// </summary>
        None = 0,

        /// <summary>
        /// 1-更新ptype
        /// </summary>
        FreshPtype = 1 << 0,

        /// <summary>
        /// 2-更新unit
        /// </summary>
        FreshUnit = 1 << 1,

        /// <summary>
        /// 4-更新ktype
        /// </summary>
        FreshKtype = 1 << 2,

        /// <summary>
        /// 8-更新cargo
        /// </summary>
        FreshCargo = 1 << 3,

        /// <summary>
        /// 16-更新price
        /// </summary>
        FreshPrice = 1 << 4,

        /// <summary>
        /// 32-更新etype
        /// </summary>
        FreshEtype = 1 << 5,

        /// <summary>
        /// 64-更新costprice
        /// </summary>
        FreshCostPrice = 1 << 6,

        /// <summary>
        /// 128-更新stock
        /// </summary>
        FreshStockQty = 1 << 7,

        /// <summary>
        /// 512-更新wtype
        /// </summary>
        FreshWtype = 1 << 9,

        /// <summary>
        /// 1024-更新生产车间库存
        /// </summary>
        FreshWorkStockQty = 1 << 10,

        /// <summary>
        /// 2048-更新委外加工商
        /// </summary>
        FreshSubcontract = 1 << 11,

        /// <summary>
        /// 4096-更新委外加工商库存
        /// </summary>
        FreshSubcontractStockQty = 1 << 12,

        /// <summary>
        /// 0xff -更新以上前八项数据
        /// </summary>
        FreshAll = 0xff,
    }
}
