/*
 * Holds a price-response bill on the outgoing side: the header fields inherited from
 * SaleModules_IndexBaseModel plus those declared here, the detail rows, user-defined data and fee
 * lists. Unlike the input class, every decimal here is a plain auto-property, so values come back
 * exactly as they were set, with no conversion. Only ImportType has an explicit backing field, and
 * it starts at -999.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos
{
    [CreateMapFrom(false, typeof(PriceResponseBillOutput),ScanProperty =true)]
    [EntityClass(LowerCaseKey =true)]
    public class PriceResponseBillOutput: SaleModules_IndexBaseModel {

        /// <summary>
        /// BillNumberId ends in a lower-case d, unlike BillNumberID on the input detail, which
        /// matters to any case-sensitive name-based mapping between them.
        /// </summary>
        public long BillNumberId { get; set; }

        public string CFullName { get; set; }
        public decimal? Tax { get; set; }
        public int IsStop { get; set; }
        public int WithFile { get; set; }
        public decimal? Discount { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? IfAudit { get; set; }
        public int PrePriceNum { get; set; }

        public FeePayType FeePayType { get; set; }

        public decimal? TotalFee { get; set; }

        public decimal? NTotalFee { get; set; }
        public List<PriceResponseBillOutputDetail> Details { get; set; }
        /// <summary>
        /// UserDefineIndex and UserDefineDetail are entity types here, where the input class uses
        /// DTO types under the same names.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }


        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }

        [IgnoreColumn]
        public List<FeeDetailEntity> FeeDetails { get; set; }
        public int ARType { get; set; }
        public int IsDone { get; set; }
        /// <summary>
        /// ImportType starts at -999 as in the input class, but this setter stores any value,
        /// including null, so an explicit null overwrites the default.
        /// </summary>
        private int? importType = -999;
        public int? ImportType
        {
            get
            {
                return importType;
            }
            set
            {
                importType = value;
            }
        }

        /// <summary>
        /// These bounds share names with the input header's converted bounds but store values
        /// unchanged, so they are not rounded or converted on write.
        /// </summary>
        [SkipHandler]
        public decimal? PreferenceMoney { get; set; }
        [SkipHandler]
        public decimal? NPreferenceMoney { get; set; }
        [SkipHandler]
        public decimal? NMaxTotal { get; set; }
        [SkipHandler]
        public decimal? NMinTotal { get; set; }
        [SkipHandler]
        public decimal? MaxTotal { get; set; }
        [SkipHandler]
        public decimal? MinTotal { get; set; }
        [SkipHandler]
        public decimal? MinTotalQty { get; set; }
        [SkipHandler]
        public decimal? MaxTotalQty { get; set; }
    }
}
