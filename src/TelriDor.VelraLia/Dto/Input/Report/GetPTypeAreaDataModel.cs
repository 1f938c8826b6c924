namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// Stock area breakdown; DataType picks current stock, purchase, sale, return or in transit,
    /// and Page carries no default.
    /// </summary>
    public class GetPTypeAreaDataModel: PubReqDataModel
    {
        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }
        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KTypeID { get; set; }
        /// <summary>
        /// 商品内码
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 数据类型（当前库存，进货，销售，退货，在途）
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public string SortParam { get; set; }
        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortType { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
