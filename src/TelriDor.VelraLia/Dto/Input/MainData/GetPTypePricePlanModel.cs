namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// Price plan request; BID is the partner shown, DealBID the real partner, and PIDs takes a
    /// list of product IDs.
    /// </summary>
    public class GetPTypePricePlanModel: PubReqDataModel
    {
        /// <summary>
        /// 店铺内码（1进销存店，2销售店铺）
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 币种内码
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 价格表类型
        /// </summary>
        public string GridType { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 记录轨迹方式值(点价:Price;核价:PcPrice)
        /// </summary>
        public string TrackMode { get; set; }

        /// <summary>
        /// 往来单位标记(0:来自经办人,1:来自往来单位)
        /// </summary>
        public string BTypeFlag { get; set; }

        /// <summary>
        /// 显示的往来单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 真正的往来单位ID
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 商品内码
        /// </summary>
        public string PIDs { get; set; }
    }
}
