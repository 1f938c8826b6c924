namespace TelriDor.Web.Models
{
    /// <summary>
    /// Empty is 0, so a new or default value means the bill has not been invoiced.
    /// </summary>
    public enum Invoice_MakeOutMode
    {
        /// <summary>
        /// 未开票
        /// </summary>
        [EnumDescription("未开票")]
        Empty = 0,

        /// <summary>
        /// 按整单开票
        /// </summary>
        [EnumDescription("按整单开票")]
        BillIndex = 1,

        /// <summary>
        /// 按商品开票
        /// </summary>
        [EnumDescription("按商品开票")]
        BillDetail = 2,

        /// <summary>
        /// 手工开票
        /// </summary>
        [EnumDescription("手工开票")]
        BillInput = 3
    }
}
