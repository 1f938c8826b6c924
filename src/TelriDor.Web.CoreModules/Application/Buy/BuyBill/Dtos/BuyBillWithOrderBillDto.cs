/*
 * Holds a purchase order's header and its lines for loading into a purchase bill, and is declared
 * with CreateMapFrom from an OrdersQueryEntity. Details carries the BuyBillWithOrderBillDetailsDto
 * rows.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryEntity))]
    public class BuyBillWithOrderBillDto : BillBase_IndexModel, IBillUserDefineIndexAgreeOn
    {
        public Int32 CID { get; set; }
        public Decimal Rate { get; set; }

        /// <summary>
        /// MapFrom takes KId and KFullname from the source into KInId and KInFullname.
        /// </summary>
        [MapFrom("KId")]
        public Int32 KInId { get; set; }

        [MapFrom("KFullname")]
        public string KInFullname { get; set; }
        public Int32 CargoID { get; set; }
        public string CargoFullname { get; set; }
        public Int32 DID { get; set; }
        public string DFullName { get; set; }
        public Int32 EID { get; set; }
        public string EFullName { get; set; }
        public Int32 BID { get; set; }
        public string BFullName { get; set; }
        public Int32 DealBID { get; set; }
        public string DealBName { get; set; }
        /// <summary>
        /// Details is not initialised, so it stays null until the mapping or a caller assigns a
        /// list.
        /// </summary>
        public List<BuyBillWithOrderBillDetailsDto> Details { get; set; }
        public Decimal npreferencemoney { get; set; }
        public Decimal ARTotal { get; set; }
        public Decimal APTotal { get; set; }
        public Decimal PreARTotal { get; set; }
        public Decimal PreAPTotal { get; set; }
        public Decimal ArapBalance { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can assign SId.
        /// </summary>
        public int SId { get; internal set; }
        public Decimal Discount { get; set; }
        public Decimal Tax { get; set; }
        public int GridType { get; set; }
        /// <summary>
        /// Starts at -999 rather than 0 when it is not set.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
