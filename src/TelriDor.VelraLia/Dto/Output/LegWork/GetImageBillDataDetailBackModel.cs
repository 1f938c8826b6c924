namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 业务轨迹 返回模型
    /// </summary>
    public class GetImageBillDataDetailBackModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string DataType { get; set; }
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
        /// 位置
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 图片数量
        /// </summary>
        public string ImageCount { get; set; }
    }
}
