using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Buy.BuyTransfer.Dto
{
    [System.Serializable]
    public class GenBuyBillInput
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 生成类型
        /// </summary>
        public int GenType { get; set; }

        /// <summary>
        /// 生成单据是否审核
        /// </summary>
        public int GenBillIsPass { get; set; }

        /// <summary>
        /// 单据作用域
        /// </summary>
        public string GenScope { get; set; }

        /// <summary>
        /// 生成行数
        /// </summary>
        public int GridCount { get; set; }

        /// <summary>
        /// When true, the input is saved as a generation record after the attempt.
        /// </summary>
        public bool Record { get; set; }

        public string PageID { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 库类型
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 库名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门名称
        /// 职员名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 联营点
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 联营点名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 记录集合
        /// </summary>
        public List<GenBuyBillDetail> Details { get; set; }
    }
}
