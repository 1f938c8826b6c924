/*
 * Extends the bill-selection base with the same eleven fields as BuyBillLoadRequestBillPageParam:
 * customer, supplier and department ids, the two business types, a property flag, and plan and
 * order states.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class LoadAskPriceBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 客户id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 是否已经下推完毕 true完毕  false未完毕
        /// </summary>
        public bool IsIni { get; set; }

        public int SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// Source business type; BillType below is the current one.
        /// </summary>
        public BillType OrderBillType { get; set; }
        public int DID { get; set; }
        public string BFullName { get; set; }
        public int BillProperty { get; set; }
        public BillType BillType { get; set; }
        public string PlanState { get; set; }
        public string OrderState { get; set; }
    }
}
