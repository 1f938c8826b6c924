using System.Collections.Generic;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto
{
    /// <summary>
    /// Request for a draft task bill. Only Maker, Comment and details are read when the bill is
    /// built.
    /// </summary>
    public class ApiSelfMadeTaskInput
    {
        /// <summary>
        ///单据内码
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型(单据类型请参考BillType枚举)
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 排产集合
        /// </summary>
        public List<ApiSelfMadeTaskDetailinput> details { get; set; }
    }
}
