using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 单据审核红字弹出窗
    /// </summary>
    [System.Serializable]
    public class BillAuditRedWordPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        
        /// <summary>
        /// 商家Id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 商家名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号 
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据制单人Id
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 单据制单人 
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位  
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 部门ID 
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称  
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 摘要 
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 常用 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 商品合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 商品合计金额
        /// </summary>
        public string NTotalMoney { get; set; }
        /// <summary>
        /// 冲红原因
        /// </summary>
        public string RedReason { get; set; } = string.Empty;
    }
}
