/*
 * Request for one page of an order bill's body rows, keyed by BillNumberID; Page is a string and
 * BillType is written as its enum member name.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetOrderBillBodyModel : PubReqDataModel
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
        /// <summary>
        /// 页数
        /// </summary>
        public string Page { get; set; }
    }
}
