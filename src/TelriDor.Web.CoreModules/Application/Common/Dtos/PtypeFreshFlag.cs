using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// 商品刷新标记
    /// </summary>
    [WebTypeAttribute]
    public enum PtypeFreshFlag : int
    {
        /// <summary>
        /// Values are powers of two so they can be combined as bit flags; None means refresh
        /// nothing.
        /// </summary>
        None = 0,

        /// <summary>
        /// 刷新【商品】
        /// </summary>
        FreshPtype = 1,

        /// <summary>
        /// 刷新【计重单位】
        /// </summary>
        FreshUnit = 2,

        /// <summary>
        /// 刷新【款式】
        /// </summary>
        FreshKtype = 4,

        /// <summary>
        /// 刷新【仓位】
        /// </summary>
        FreshCargo = 8,

        /// <summary>
        /// 刷新【进出价】
        /// </summary>
        FreshPrice = 16,

        /// <summary>
        /// 刷新【城市价位】
        /// </summary>
        FreshEtype = 32,

        /// <summary>
        /// 刷新【成本价】
        /// </summary>
        FreshCostPrice = 64
        ,

        /// <summary>
        /// 刷新【即时库存】
        /// </summary>
        FreshStockQty = 128,

        /// <summary>
        /// 全部刷新
        /// </summary>
        FreshAll = FreshPtype | FreshUnit | FreshKtype | FreshCargo | FreshPrice | FreshEtype | FreshCostPrice | FreshStockQty,
    }

}
