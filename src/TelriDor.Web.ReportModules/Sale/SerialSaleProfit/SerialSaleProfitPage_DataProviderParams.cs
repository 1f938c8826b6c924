using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Sale.SerialSaleProfit
{
    /// <summary>
    /// Filters the report page passes to the provider; searchType picks the stored procedure and
    /// how fees are totalled.
    /// </summary>
    [Serializable]
    public class SerialSaleProfitPage_DataProviderParams : PageBaseParams
    {
         /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 品类
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 采购员
        /// </summary>
        public string Buyhander { get; set; }
        /// <summary>
        /// 客户分类
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 序列号类型
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 序列号规则
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string OrderColumn { get; set; }
        /// <summary>
        /// 分页所有记录数总数
        /// </summary>
        public int RowCount{get;set;}

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 统计类型1，统计多个费用，2，统计一个费用
        /// </summary>
        public int searchType { get; set; }

    }
}
