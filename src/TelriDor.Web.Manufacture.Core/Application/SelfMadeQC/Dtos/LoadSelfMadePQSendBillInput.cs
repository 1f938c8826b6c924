using TelriDor.Web.Core.Billings;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos
{
    /// <summary>
    /// 选择单据Dtos。
    /// </summary>
    public class LoadSelfMadePQSendBillInput : LoadBillBaseDto
    {
        /// <summary>
        /// 单据Id列表。
        /// </summary>
        public List<int> Ids { get; set; }
        /// <summary>
        /// 仓库Id。
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 职员Id。
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门Id。
        /// </summary>
        public int DID { get; set; }
    }
}
