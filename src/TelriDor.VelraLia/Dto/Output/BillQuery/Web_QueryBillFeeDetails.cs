using TelriDor.VelraLia.Dto.Enum.Basic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 单据数据列表
    /// </summary>
    public class Web_QueryBillFeeDetails   {
        /// <summary>
        /// 账户编号
        /// </summary>
        public int BillID { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BillTypeToId BillType { get; set; }
        /// <summary>
        /// 费用项内码
        /// </summary>
        public string FeeAID { get; set; }
        /// <summary>
        /// 费用项目账号
        /// </summary>
        public string FeeDetailID { get; set; }
        /// <summary>
        /// 未含税费用合计
        /// </summary>
        public string NTotalFee { get; set; }
        /// <summary>
        /// 含税费用合计
        /// </summary>
        public string TotalFee { get; set; }
    }
}
