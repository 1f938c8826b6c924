namespace TelriDor.VelraLia.Dto.Output.MainData
{
    /// <summary>
    /// 库存数据 返回模型
    /// </summary>
    public class StockDataBackModel
    {
        /// <summary>
        /// 商品 出入库单位
        /// </summary>
        public string UID { get; set; } = "";

        /// <summary>
        /// 出入库单位名称
        /// </summary>
        public string BaseUnitName { get; set; } = "";

        /// <summary>
        /// 库存数量
        /// </summary>
        public string BaseQty { get; set; } = "";

        /// <summary>
        /// 辅单位数量
        /// </summary>
        public string AuxUnitQty { get; set; } = "";
    }
}
