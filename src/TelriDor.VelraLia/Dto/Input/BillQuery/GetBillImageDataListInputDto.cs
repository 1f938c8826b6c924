/*
 * Request for a bill's image list: BillNumberID picks the bill, BillType is written as its enum
 * member name through StringEnumConverter, and HasFileData chooses a Base64 image payload (0) or
 * hex file bytes (1).
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetBillImageDataListInputDto:PubReqDataModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 是否需要返回原始数据 0-返回图片Base64数据、1-返回文件字节Hex值数据
        /// </summary>
        public string HasFileData { get; set; }
    }
}
