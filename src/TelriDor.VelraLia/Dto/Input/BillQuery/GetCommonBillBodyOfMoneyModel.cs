/*
 * Request for one page of a common bill's money-side body rows, keyed by BillNumberID. BillType is
 * serialized as its enum name rather than a number, AccountStatus filters paid (0) or unpaid (1)
 * rows, and Page is a string.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetCommonBillBodyOfMoneyModel : PubReqDataModel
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
    }
}
