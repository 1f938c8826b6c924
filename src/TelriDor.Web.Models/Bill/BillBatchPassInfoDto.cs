using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// This describes one bill within a batch approval request.
    /// </summary>
    public class BillBatchPassInfoDetail : IDto
    {
        public Int64 BillNumberID { get; set; }

        public BillType BillType
        {
            get;
            set;
        }
        public String BillCode
        {
            get;
            set;
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据类型 专用属性 0：手工单 1：销售报价转订单 2：销售订单转发货 3：销售发货转销售出库 4：销售报价返回拼页 5：销售订单返回拼页 6：销售发货返回拼页
        /// </summary>
        public Int32 BillCategory { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public Int32? DealBID { get; set; }
        /// <summary>
        /// 销售员ID
        /// </summary>
        public Int32? BID { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public Int32? EID { get; set; }
        /// <summary>
        /// 审核标志
        /// </summary>
        public Int32? DID { get; set; }
        /// <summary>
        /// 核算总金额
        /// </summary>
        public Decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 业务类型
        /// </summary>
        public Int32? ImportType { get; set; } = -999;
    }

    /// <summary>
    /// IfCheckBillCode defaults to true, so a request that does not set it still has bill codes
    /// checked.
    /// </summary>
    public class BillBatchPassInfoDto
    {
        /// <summary>
        /// 单据信息列表集合
        /// </summary>
        public List<BillBatchPassInfoDetail> BillInfos { get; set; }
        public Boolean IfCheckBillCode { get; set; } = true;
    }

}
