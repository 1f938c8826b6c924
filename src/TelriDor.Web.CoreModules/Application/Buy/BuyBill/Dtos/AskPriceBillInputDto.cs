/*
 * Carries the query parameters for loading ask-price bills; the CreateMapTo attribute declares it
 * a map source for OrderQueryInput.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [CreateMapTo(new Type[] { typeof(OrderQueryInput) })]
    public class AskPriceBillInputDto : TelriDor.IDto, TelriDor.IModel
    {
        public long BillNumberId { get; set; }
        // Ids is null, not an empty list, when the caller leaves it unset.
        public System.Collections.Generic.List<int> Ids { get; set; }
        public int BillType { get; set; }
        public int OrderBillType { get; set; }
        public int BId { get; set; }
        public int DealBId { get; set; }
        public int CId { get; set; }
        public int EId { get; set; }
        public int DId { get; set; }
        public int KId { get; set; }
    }
}
