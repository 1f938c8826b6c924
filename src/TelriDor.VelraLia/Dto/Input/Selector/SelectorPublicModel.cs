namespace TelriDor.VelraLia.Dto.Input.Selector
{
    /// <summary>
    /// Shared selector paging; SID defaults to "2", the sales store, Page to "0", and the search
    /// fields to empty strings.
    /// </summary>
    public class SelectorPublicModel: PubReqDataModel
    {
        /// <summary>
        /// 所属类别内码
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 店铺ID(1:进销存店铺, 2:销售店铺)
        /// </summary>
        public string SID { get; set; } = "2";

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; } = "0";
        /// <summary>
        /// 查询模式
        /// </summary>
        public string QueryMode { get; set; } = "";
        /// <summary>
        /// 查询类型
        /// </summary>
        public string SearchType { get; set; } = "";
        /// <summary>
        /// 查询文本
        /// </summary>
        public string SearchValue { get; set; } = "";

    }
}
