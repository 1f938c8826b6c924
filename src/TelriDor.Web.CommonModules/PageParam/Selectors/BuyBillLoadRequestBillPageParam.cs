/*
 * Extends the bill-selection base with customer, supplier and department ids, the source and
 * current business types, a property flag, and plan and order states as text.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class BuyBillLoadRequestBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 客户id
        /// </summary>
        public int Cid { get; set; }

        public bool IsIni { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// Source business type, as opposed to BillType below.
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
