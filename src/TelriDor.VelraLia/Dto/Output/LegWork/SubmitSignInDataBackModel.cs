namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 提交签到数据 返回模型
    /// </summary>
    public class SubmitSignInDataBackModel
    {
        /// <summary>
        /// 返回没有签退数据的 单据ID
        /// </summary>
        public string UndoneBillID { get; set; }
        /// <summary>
        /// 返回没有签退数据的 往来单位ID
        /// </summary>
        public string UndoneBID { get; set; }
    }

    /// <summary>
    /// 图片类型列表结构
    /// </summary>
    public class ImageList
    {
        /// <summary>
        /// 图片类型ID
        /// </summary>
        public string ImageTypeID { get; set; }
        /// <summary>
        /// 图片类型代码
        /// </summary>
        public string ImageTypeCode { get; set; }
        /// <summary>
        /// 图片类型名称
        /// </summary>
        public string ImageTypeName { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageFiles { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
