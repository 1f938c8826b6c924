/*
 * Carries the search and paging inputs for the apportioned-fee posting page and extends
 * DiyConditionPageBasePamras. The dates and every ID filter are held as strings, not typed values.
 * MinXJTotal/MaxXJTotal and MinMLTotal/MaxMLTotal form two minimum and maximum decimal pairs, each
 * defaulting to 0. The two bool flags default to true.
 */
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail
{
    using TelriDor.Web.Core.Pages;
    [System.SerializableAttribute()]
    public class BillApportionDetailPageParam : DiyConditionPageBasePamras
    {
        public int OperatorID
        {
            get;
            set;
        }

        public string BillType
        {
            get;
            set;
        }

        /// <summary>
        /// StartDate and EndDate are plain strings, so no date format is enforced by this class.
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        public string SIDs
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }

        public string EIDs
        {
            get;
            set;
        }

        public string KIDs
        {
            get;
            set;
        }

        public string DIDs
        {
            get;
            set;
        }

        public string BIDs
        {
            get;
            set;
        }

        public string DealBIDs
        {
            get;
            set;
        }

        public string PIDs
        {
            get;
            set;
        }

        public string StockTypeIds
        {
            get;
            set;
        }

        public string BrandIds
        {
            get;
            set;
        }

        public string PtypeIds
        {
            get;
            set;
        }
        public string Makers
        {
            get;
            set;
        }

        /// <summary>
        /// Left unset, both bounds of a pair are 0.
        /// </summary>
        public decimal MinXJTotal
        {
            get;
            set;
        }

        public decimal MaxXJTotal
        {
            get;
            set;
        }

        public decimal MinMLTotal
        {
            get;
            set;
        }

        public decimal MaxMLTotal
        {
            get;
            set;
        }
        public int Ishead
        {
            get;
            set;
        }
        /// <summary>
        /// Stays true unless the caller explicitly sets it to false.
        /// </summary>
        public bool IsSkipFirstSearch
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Also defaults to true rather than to the bool default of false.
        /// </summary>
        public bool IsMenu
        {
            get;
            set;
        } = true;
    }
}
