/*
 * Carries a promotion detail's ID, totals, save flag and the bill and validation detail lists to a
 * gift-selection page.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 促销方案 明细最小数量赠送选择赠品界面参数
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PromoTypeDetailsPageParam : PageBaseParams
    {
        public int ID { get; set; }
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// TotalQty is nullable, so an unset quantity stays distinct from zero; both lists start
        /// null until assigned.
        /// </summary>
        public decimal? TotalQty { get; set; }
        public bool IsSave { get; set; }

        public List<BillDetail> BillDetail { get; set; }

        public List<BillValidateDetail> BillValidateDetail { get; set; }
    }
}
