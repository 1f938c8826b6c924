namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 往来单位最后一次签到 返回模型
    /// </summary>
    public class GetBTypeLastVisitDataBackModel
    {
        /// <summary>
        /// 相隔天数
        /// </summary>
        public string IntervalDay { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BTypeID { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName { get; set; }
        /// <summary>
        /// 往来单位地址
        /// </summary>
        public string BTypeAddress { get; set; }
        /// <summary>
        /// 签到时间
        /// </summary>
        public string SignTime { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public string Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public string Latitude { get; set; }
        /// <summary>
        /// 精度
        /// </summary>
        public string Accuracy { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
