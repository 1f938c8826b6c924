/*
 * Carries the filter values for the promotion-rule query from the page to PromoRuleDataProvider,
 * which passes each property to Web_SearchPromoRule under a parameter of the same name. Every
 * filter is a string, dates included, so this class does no parsing or validation, and a null or
 * empty value reaches the procedure unchanged. It is marked Serializable, like the provider that
 * holds it.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.PromoRule
{
    [Serializable]
    public class PromoRulePageParam : PageBaseParams
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 促销策略名称
        /// </summary>
        public string FullName
        {
            get;
            set;
        }

        /// <summary>
        /// 账套ID
        /// </summary>
        public string SID
        {
            get;
            set;
        }

        /// <summary>
        /// 单据类别ID
        /// </summary>
        public string PromotionType
        {
            get;
            set;
        }

        public string State1
        {
            get;
            set;
        }
        public string State2
        {
            get;
            set;
        }
        public string State3
        {
            get;
            set;
        }

        public string C1
        {
            get;
            set;
        }
        public string C2
        {
            get;
            set;
        }
        public string C3
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }
        /// <summary>
        /// The dates come in start and end pairs: BStartDate/BEndDate, EStartDate/EEndDate, and the
        /// create, audit and invalid pairs. Each pair is passed unparsed as a range, and nothing
        /// here checks that the start comes before the end.
        /// </summary>
        public string BStartDate
        {
            get;
            set;
        }
        public string BEndDate
        {
            get;
            set;
        }
        public string EStartDate
        {
            get;
            set;
        }
        public string EEndDate
        {
            get;
            set;
        }
        public string KID
        {
            get;
            set;
        }
        public string EID
        {
            get;
            set;
        }
        public string VIPCard
        {
            get;
            set;
        }
        public string PID
        {
            get;
            set;
        }
        public string Maker
        {
            get;
            set;
        }
        public string CreateStartDate
        {
            get;
            set;
        }
        public string CreateEndDate
        {
            get;
            set;
        }
        public string Auditor
        {
            get;
            set;
        }
        public string AuditStartDate
        {
            get;
            set;
        }
        public string AuditEndDate
        {
            get;
            set;
        }
        public string InvalidMan
        {
            get;
            set;
        }
        public string InvalidStartDate
        {
            get;
            set;
        }
        public string InvalidEndDate
        {
            get;
            set;
        }

    }
}
