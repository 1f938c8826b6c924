/*
 * Describes an order detail row as seen from a purchase request. The MapFrom attributes rename the
 * source entity's BillNumberId, ID, BillType and BillCode into the From* fields, so the order
 * row's identity becomes the source reference.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models.Bill.BuyModules;
using System;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryDetailsEntity))]
    public class BuyRequestBillWithOrderBillDetailsDto : BuyModules_DetailsBaseDto
    {
        /// <summary>
        /// The order's bill number id becomes the source bill id.
        /// </summary>
        [MapFrom("BillNumberId")]
        public Int32 FromBillNumberID { get; set; }
        [MapFrom("ID")]
        public Int32 FromBillID { get; set; }

        [MapFrom("BillType")]
        public Int32 FromBillType { get; set; }

        [MapFrom("BillCode")]
        public String FromBillCode { get; set; }

        /// <summary>
        /// Two plain bools that are not mapped by name.
        /// </summary>
        public bool IsStop { get; set; }
        public bool StopBuy { get; set; }
        public decimal RequestQty { get; set; }

        public decimal RequestFloatQty { get; set; }
    }
}
