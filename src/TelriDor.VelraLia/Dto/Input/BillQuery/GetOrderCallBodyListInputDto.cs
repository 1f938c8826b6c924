/*
 * Request for one page of an order-call bill's body rows, keyed by BillNumberID. BillType names
 * the call type and is sent as its enum name. OrderCallType is documented to take 5, 6 or 7.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetOrderCallBodyListInputDto : PubReqDataModel 
    {
        /// <summary>
        /// 单据类型（呼单类型ID）
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 呼单单据编号ID
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 订单类型（订单类型，有效值包括：5司机订货,6商城订单,7业务平台订货）
        /// </summary>
        public string OrderCallType { get; set; }
        /// <summary>
        /// 页数
        /// </summary>
        public string Page { get; set; }
    }
}
