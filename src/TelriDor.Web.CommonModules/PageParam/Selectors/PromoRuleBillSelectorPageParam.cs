/*
 * Holds the search criteria for a promotion-bill selector: code, name, status, date ranges, maker
 * and comment, with the operator filled at construction.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 促销方案单据选择器
    /// </summary>
    [System.Serializable]
    public class PromoRuleBillSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// 默认促销方案单据选择器参数
        /// </summary>
        public PromoRuleBillSelectorPageParam()
        {
            // OperatorId comes from SessionManager.EID when the object is built.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public string BillCode { get; set; }
        
        /// <summary>
        /// Defaults to a comma-separated list of three status codes, so a fresh instance carries
        /// all three unless the caller replaces the string.
        /// </summary>
        public string BillStatus { get; set; } = "1,0,3";

        public string FullName { get; set; }

        public string PromoStylePtype { get; set; }

        public string PromoStyleDiscount { get; set; }


        public string ExecStatus { get; set; }


        /// <summary>
        /// Dates travel as plain strings in start and end pairs; nothing here parses them or orders
        /// the pair.
        /// </summary>
        public string CreateStartDate { get; set; }

        public string CreateEndDate { get; set; }


        public string BStartDate { get; set; }


        public string BEndDate { get; set; }

        public string EStartDate { get; set; }

        public string EEndDate { get; set; }

        public string Maker { get; set; }

        public string Comment { get; set; }

        public int PromotionType { get; set; }



        
    }
}
