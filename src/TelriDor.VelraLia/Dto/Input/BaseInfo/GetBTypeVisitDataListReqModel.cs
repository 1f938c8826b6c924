namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取往来拜访记录信息
    /// </summary>
    public class GetBTypeVisitDataListReqModel : PubReqDataModel
    {
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 跟踪模式
        /// </summary>
        public string RALVORIAMode { get; set; }

        /// <summary>
        /// 页码：
        /// 每一页显示10条记录，初始值为1，取第一页。
        /// 每次上拉，加一，获取下一页数据。获取的数据是历史拜访数据，也就是根据BillDate降序排
        /// </summary>
        public string Page { get; set; }
    }
}
