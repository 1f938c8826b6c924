namespace TelriDor.VelraLia.Dto.Input.Selector
{
    /// <summary>
    /// Serial item lookup with no defaults, so Page may be null.
    /// </summary>
    public  class GetPTypeItemListInputDto: PubReqDataModel
    {
        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
        /// <summary>
        /// 查询模式
        /// </summary>
        public string QueryMode { get; set; }
        /// <summary>
        /// 商品序列ID
        /// </summary>
        public string ItemTypeID { get; set; }
        /// <summary>
        /// 商品PID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 是否查询无效数据
        /// </summary>
        public string HasUnused { get; set; }
        /// <summary>
        /// 查询文本
        /// </summary>
        public string SearchValue { get; set; }
    }
}
