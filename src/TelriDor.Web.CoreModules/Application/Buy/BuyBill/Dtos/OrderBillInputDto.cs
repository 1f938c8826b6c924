/*
 * Query input that names which purchase orders to load into a bill, declared with CreateMapTo for
 * OrderQueryInput.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [CreateMapTo(typeof(OrderQueryInput))]
    public class OrderBillInputDto : IDto
    {
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// Mapped to the target's Ids, and null unless the caller supplies a list.
        /// </summary>
        [MapTo("Ids")]
        public List<int> OrderIds { get; set; }
        public Int32 BillType { get; set; }
        public Int32 OrderBillType { get; set; }
        public Int32 KId { get; set; }
        public Int32 BId { get; set; }
        public Int32 DealBId { get; set; }
        public Int32 CId { get; set; }
        public Int32 EId { get; set; }
        public Int32 DId { get; set; }
        public string PrePriceField { get; set; }
    }
}
