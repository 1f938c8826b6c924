using TelriDor.Web.Models.Bill;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// Query input: BillNumberId picks one bill, and Ids carries a list of row ids. Ids may be null
    /// when not sent, so readers should check it before iterating.
    /// </summary>
    public class BuyRequestQueryInput : IDto
    {
        /// <summary>
        /// 返回单据的唯一ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// id合集的集合
        /// </summary>
		public List<int> Ids { get; set; }


        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public int EId { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public int DId { get; set; }
    }
}
