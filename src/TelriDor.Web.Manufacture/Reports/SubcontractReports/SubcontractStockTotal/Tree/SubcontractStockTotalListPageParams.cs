using System;
using System.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.UI;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Tree
{
    /// <summary>
    /// 查询委外物料汇总树形表查询条件实体类
    /// </summary>
    [Serializable]
    public class SubcontractStockTotalListPageParams:PageBaseParams
    {
        #region 属性
       
        /// <summary>
        /// 开始日期
        /// </summary>
        public String StartDate
        {
            // Passed to the procedure as @StartDate; the page starts it at the first day of the
            // month.
            get;
            set;
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public String EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 仓库类别ID
        /// </summary>
        public String Parid
        {
            // Passed as @Parid; null is sent as an empty string.
            get;
            set;
        }

        /// <summary>
        /// 仓库类型ID
        /// </summary>
        public String SID
        {
            // Passed as @SIds; null is sent as an empty string.
            get;
            set;
        }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public String DealBID
        {
            // Passed as @DealBIds; null is sent as an empty string.
            get;
            set;
        }

        /// <summary>
        /// 往来单位类型ID
        /// </summary>
        public String BID { get; set; } = "";

        /// <summary>
        /// 销售订单单号
        /// </summary>
        public String SaleOrderBillCode
        {
            // Passed as @SaleOrderBillCode without any null handling.
            get;
            set;
        }

        /// <summary>
        /// 委外加工任务单单号
        /// </summary>
        public String SubcontractTaskBillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 产品型号ID
        /// </summary>
        public String PID
        {
            // Passed as @PIDs without any null handling, unlike the fields that default to an
            // empty string.
            get;
            set;
        }

        /// <summary>
        /// 产品类别ID
        /// </summary>
        public String PCID { get; set; } = "";

        /// <summary>
        /// 产品品牌ID
        /// </summary>
        public String BrandID
        {
            get;
            set;
        }

        /// <summary>
        /// 物料型号ID
        /// </summary>
        public String MaterialPid
        {
            // Passed as @MaterialPids without any null handling.
            get;
            set;
        }

        /// <summary>
        /// 物料类别ID
        /// </summary>
        public String MaterialPcid { get; set; } = "";

        /// <summary>
        /// 物料品牌ID
        /// </summary>
        public String MaterialBrandid { get; set; } = "";

        /// <summary>
        /// 单据类型
        /// </summary>
        public String BillType
        {
            // Passed as @BillType to the stored procedure.
            get;
            set;
        }

        #endregion
    }
}
