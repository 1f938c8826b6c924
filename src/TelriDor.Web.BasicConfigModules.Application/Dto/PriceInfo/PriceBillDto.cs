/*
 * Holds a price table bill as exchanged with the client: header fields, mode flags, branch ids and
 * a list of PriceDetailDto rows. The DTO is filled from PriceBillEntity and has two validators:
 * PriceBillHeaderValidator checks the header and PriceBillDetailValidator checks each row. The row
 * checks depend on IsDiscount, IsRate, IsUnitPrice and each row's pricestyle. Rows map back to
 * PriceDetailEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.FrameWorks.Dtos;

using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(PriceBillEntity))]
    [Validator(typeof(PriceBillHeaderValidator))]
    [Validator(typeof(PriceBillDetailValidator))]
    public class PriceBillDto : BillEntityDto
    {
        public Nullable<int> Id { get; set; }

        public string Pricedatacode { get; set; }


        public string Pricedataname { get; set; }


        public Nullable<int> Cid { get; set; }

        public bool IsFreePrice { get; set; }


        /// <summary>
        /// The detail validator reads these flags. With IsUnitPrice set, a row whose Muid is 0 is
        /// rejected. With IsDiscount false, the size limit applies to pricestyle 0 and 1 rows, and
        /// with IsRate false it applies to pricestyle 2 rows.
        /// </summary>
        public bool IsUnitPrice { get; set; }


        public bool IsRate { get; set; }

        public bool IsDiscount { get; set; }


        public string Explain { get; set; }


        public string Comment { get; set; }


        public Nullable<int> BillType { get; set; }


        public Nullable<int> State { get; set; }


        public Nullable<int> Flag { get; set; }


        public string Maker { get; set; }


        public string Sids { get; set; }


        public string Sfullnames { get; set; }

        /// <summary>
        /// Must hold at least one row, because the detail validator rejects a null or empty list.
        /// </summary>
        public List<PriceDetailDto> Details { get; set; }






    }
    [CreateMapTo(typeof(PriceDetailEntity))]
    public class PriceDetailDto
    { 
        public int ID { get; set; }


        public int PriceBillIndexID { get; set; }


        public byte State { get; set; }

        public string datastate { get; set; }


        public int PID { get; set; }


        public string usercode { get; set; }


        public string fullname { get; set; }


        public Nullable<int> ItemID { get; set; }


        public Nullable<int> Muid { get; set; }


        public Nullable<int> UID { get; set; }


        /// <summary>
        /// Picks which price field gets the upper-size check: 0 checks price, 1 checks
        /// DiscountPrice and 2 checks TaxPrice.
        /// </summary>
        public byte pricestyle { get; set; }


        /// <summary>
        /// Must be above zero on every row, whatever pricestyle is, so a price of 0 or below fails
        /// validation.
        /// </summary>
        public decimal price { get; set; }


        public decimal Discount { get; set; }


        public decimal DiscountPrice { get; set; }


        public decimal BeforeRetailPrice { get; set; }


        public decimal Tax { get; set; }


        public decimal TaxPrice { get; set; }


        public byte IsPriceControl { get; set; }


        public string comment { get; set; }


        public int Maker { get; set; }


        public string Makername { get; set; }


        public Nullable<int> Auditor { get; set; }


        public string Auditorname { get; set; }


        public string VaildDate { get; set; }


        public string CreateDate { get; set; }


        public string DeletedDate { get; set; }


        public Nullable<int> Vitiator { get; set; }


        public string Vitiatorname { get; set; }


        public int ShowOrder { get; set; }


        public int RelativeID { get; set; }


        public int __rowIndex { get; set; }


    }
   
}
