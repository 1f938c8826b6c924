/*
 * Carries a bill-image submission: the header fields naming the user, bill type and bill, plus a
 * list of image rows sent alongside whatever PubReqDataModel adds.
 */
using global::System.Collections.Generic;
using TelriDor.VelraLia.Dto.Input;

namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    public class SubmitBillImageModel:PubReqDataModel
    {
        public string SourceType { get; set; }
        public string GraspUserID { get; set; }
        public string BillType { get; set; }
        public string BillNumberID { get; set; }
        public string GraspBillID { get; set; }
        public List<BillImageDataList> BillImageDataList { get; set; }
    }

    /// <summary>
    /// One instance is a single image row, despite the plural name; the list above holds many.
    /// Iswrite stays "1" unless the sender sets it.
    /// </summary>
    public class BillImageDataList
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 图片数据BASE64
        /// </summary>
        public string ImageData { get; set; }
        /// <summary>
        /// 批注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 图片类型
        /// </summary>
        public string ImageType { get; set; }
        /// <summary>
        /// 是否涂改
        /// </summary>
        public string Iswrite { get; set; } = "1";
    }
}
