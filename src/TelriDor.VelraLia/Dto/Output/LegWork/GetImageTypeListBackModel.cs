namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 签到模块 图片设置 返回值
    /// </summary>
    public class GetImageTypeListBackModel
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
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
