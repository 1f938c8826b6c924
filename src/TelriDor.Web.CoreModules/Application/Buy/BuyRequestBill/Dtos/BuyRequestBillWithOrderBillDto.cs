/*
 * Carries an order header with its detail rows, mapped from OrdersQueryEntity.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models.Bill.BuyModules;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos
{
    [CreateMapFrom(true, typeof(OrdersQueryEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyRequestBillWithOrderBillDto: BuyModules_IndexBaseDto
    {
        /// <summary>
        /// 明细
        /// </summary>
        public List<BuyRequestBillWithOrderBillDetailsDto> Details { get; set; }

        /// <summary>
        /// Has an internal setter, so only code in the same assembly can assign it; other callers
        /// can only read it.
        /// </summary>
        public int SId { get; internal set; }
    }
}
