using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery{
    /// <summary>
    /// 单据图片数据列表 输出Dto
    /// 接口编号 Web_003
    /// </summary>
    public class GetBillImageDataListOutputDto{

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 文件编号
        /// </summary>
        public string FileID { get; set; }

        /// <summary>
        /// 图片类型
        /// </summary>
        public string ImageType { get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 图片Base64数据
        /// </summary>
        public string ImageBase64 { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
