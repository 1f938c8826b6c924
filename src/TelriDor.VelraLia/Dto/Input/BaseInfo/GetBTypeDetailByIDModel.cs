namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取往来单位详细信息请求实体模型
    /// </summary>
    public class GetBTypeDetailByIDModel : PubReqDataModel
    {

        /// <summary>
        /// 活动ID
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 是否获取应收应付款数据 0不获取 1获取
        /// </summary>
        public string HasApArTotalData { get; set; }

        /// <summary>
        /// 是否获取联系人数据 0不获取 1获取
        /// </summary>
        public string HasLinkManData { get; set; }

        /// <summary>
        /// 是否获取图片数据 0不获取 1获取
        /// </summary>
        public string HasImageData { get; set; }
    }
}
