namespace TelriDor.Web.Models
{
    /// <summary>
    /// Values are explicit from 0. Stored ints depend on them, so do not reorder.
    /// </summary>
    public enum CostType
    {
        AVE = 0,
        First = 1,
        WeightedAVE = 2,
        Specified = 3,
        PTypeCost = 4,
        /// <summary>
        /// The names IGoodsStockManager reads; their numbers are the costing setting's (Sys_Userconfig
        /// 'costing'): 0 移动加权 (EditIni_Weighted), 4 each product's own method (CostingMethod).
        /// </summary>
        移动加权 = 0,
        预设 = 4,
        // numbers not shown by the project
        后进先出 = 5,
        保质期内日期先进先出 = 6,
        /// <summary>
        /// The methods under which the source-bill selector shows produce dates, valid dates and
        /// batch numbers: the settings 0, 2, 3 and 4 that the order and QC loaders test by number
        /// (4 each product's own method, 3 single-batch costing as the batch selectors read it).
        /// </summary>
        Default = 4,
        ProductNumber = 3,
        ProduceDate = 0,
        ValidDate = 2,
        /// <summary>
        /// The self-made order and QC selectors' names for those same settings 0, 2, 3 and 4, the
        /// methods under which their goods numbers show (3 the specified-price method, Specified).
        /// </summary>
        先进先出法 = 0,
        分批加权价 = 2,
        个别计价法 = 3,
        提单加权价 = 4,
        最高最低 = 0,
        批次全月一次加权平均法 = 2,
        计划成本法 = 4
    }
}
