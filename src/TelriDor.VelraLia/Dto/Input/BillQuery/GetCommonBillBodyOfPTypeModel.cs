/*
 * Request for one page of a common bill's product body rows. It carries the same fields as the
 * money-side body request, plus FromBillType. FromBillType may be passed when unit lists are
 * wanted for a source bill whose products need matching conversions. BillType is serialized as its
 * enum member name.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetCommonBillBodyOfPTypeModel : PubReqDataModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 账户状态（0已支付，1未支付）
        /// </summary>
        public string AccountStatus { get; set; }
        /// <summary>
        /// 源单据编号ID
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 页数
        /// </summary>
        public string Page { get; set; }
        /// <summary>
        /// 基础单据类型
        /// <para>如果是查询单位列表,可传入此参数;源单据为需要有配套转换商品的类型</para>
        /// </summary>
        public string FromBillType { get; set; }
    }
}
