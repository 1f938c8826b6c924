namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// 批量获取中台商品基础资料
    /// </summary>
    public class GetBatchPTypeColligateDataModel : PubReqDataModel
    {
        /// <summary>
        /// 店铺内码
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 商品内码(多个以;号分隔)
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 查询价格相关(true of false)
        /// </summary>
        public string HasPriceData { get; set; }
        /// <summary>
        /// 查询成本价相关(true of false)
        /// </summary>
        public string HasCostPriceData { get; set; }
        /// <summary>
        /// 查询库存相关(true of false)
        /// </summary>
        public string HasStockData { get; set; }

        /// <summary>
        /// 查询图片相关(true of false)
        /// </summary>
        public string HasImageData { get; set; }

        /// <summary>
        /// 大单位价(true of false)只在取定价策略的时候用到
        /// </summary>
        public string BigUnitPrice { get; set; }

        /// <summary>
        /// 价格类型(0全部，1常规，2低价，3折扣,4价格策略)
        /// </summary>
        public string PriceType { get; set; }

        /// <summary>
        /// 库存类型(0全部，1当前库存，2商品设置库存, 3可用库存, 4代配库存, 5可用配比，6配比库存, 7盘点时占用数量更新前可用库存,8总可用，9预约库存，10可用预约数，11利润率，12成本价)
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 第一张图片(规则,按排序第一张，没有则不反)
        /// </summary>
        public string FirstImage { get; set; }
    }
}
