namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取往来业务信息
    /// </summary>
    public class GetBTypeBusinessModel : PubReqDataModel
    {
        /// <summary>
        ///  活动ID集合，多个ID之间已逗号分割
        /// </summary>
        public string SIDs { get; set; }

        /// <summary>
        ///  往来单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 往来单位类型： 0客户类 1供应商类
        /// </summary>
        public string BTypeType { get; set; }

        /// <summary>
        ///  开始时期
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        ///  结束时期
        /// </summary>
        public string EndDate { get; set; }
    }
}
