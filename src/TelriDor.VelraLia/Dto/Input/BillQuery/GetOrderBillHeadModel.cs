/*
 * Request for an order bill's head, keyed by BillNumberID, with BillType serialized by
 * StringEnumConverter as the enum name rather than its number.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetOrderBillHeadModel : PubReqDataModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 源单据编号ID
        /// </summary>
        public string BillNumberID { get; set; }
    }
}
