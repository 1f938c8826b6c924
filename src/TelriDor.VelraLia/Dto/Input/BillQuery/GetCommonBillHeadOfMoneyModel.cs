/*
 * Request for the money-side head of a common bill: BillNumberID picks the bill, BillType is
 * written as its enum name, and AccountStatus selects receiving (0) or paying (1) accounts.
 */
using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    public class GetCommonBillHeadOfMoneyModel : PubReqDataModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 账户状态（0收款账户，1付款账户）
        /// </summary>
        public string AccountStatus { get; set; }
        /// <summary>
        /// 源单据编号ID
        /// </summary>
        public string BillNumberID { get; set; }

    }
}
