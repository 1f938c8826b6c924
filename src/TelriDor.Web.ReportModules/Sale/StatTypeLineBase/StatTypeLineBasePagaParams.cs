/*
 * Holds the filters for the report, kept serializable along with the data provider.
 * StatTypeLineBaseDataProvider reads these values and passes them to the stored procedure. Most ID
 * and text filters default to an empty string, so they can be sent without a null check. Parid,
 * UserCode and FullName have no default, and the provider turns null into an empty string for
 * them.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.StatTypeLineBase
{
    [Serializable]
    public class StatTypeLineBasePagaParams : PageBaseParams
    {
        public int ChkXs { get; set; }
        public string InputType { get; set; }
        /// <summary>
        /// The start and end dates are plain strings and go to the procedure without any parsing or
        /// change.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string Parid { get; set; }
      
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Pid { get; set; } = "";
        public string Bid { get; set; } = "";
        public string Dealbid { get; set; } = "";
        public string Eid { get; set; } = "";
        public string Kid { get; set; } = "";

        public string ARID { get; set; } = "";
        public string ARFullName { get; set; } = "";
        /// <summary>
        /// The integer flags are passed through as numbers; Unitconvert is sent under two parameter
        /// names.
        /// </summary>
        public int Unitconvert { get; set; } = 0;
        public int Ptypeproperty { get; set; } = 0;
        public int IsDraft { get; set; } = 0;
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Billtype { get; set; } = "";
        public string Did { get; set; } = "";
        public string Sid { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        /// <summary>
        /// 商品品次
        /// </summary>
        public string Pcid { get; set; } = "";
        public int searchType { get; set; }
        /// <summary>
        /// IsPass starts at 1, so a new filter set sends 1 unless this is changed.
        /// </summary>
        public int IsPass { get; set; } = 1;

        /// <summary>
        /// The creation date ranges are nullable, and the provider moves both end dates one day
        /// later before sending them.
        /// </summary>
        public DateTime? CreateStartDate { get; set; }
        public DateTime? CreateEndDate { get; set; }
        public DateTime? CreateBStartDate { get; set; }
        public DateTime? CreateBEndDate { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandId { get; set; } = "";

        /// <summary>
        /// StockTypeIds has no default and is passed to the procedure exactly as set, null
        /// included.
        /// </summary>
        public string StockTypeIds { get; set; }

    }
}
