namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 外勤轨迹上 返回模型
    /// </summary>
    public class LegWorkImageModel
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
    }
}
