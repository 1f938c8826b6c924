/*
 * Flat set of twelve decimal figures and one bool flag; nothing here computes or checks them, so
 * any relation among them comes from whoever fills it.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class YSYFTotalDto
    {
        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }

        public decimal PreARTotal { get; set; }

        public decimal PreAPTotal { get; set; }

        public decimal ArapBalance { get; set; }

        public decimal AparBalance { get; set; }

        /// <summary>
        /// The N-prefixed fields mirror the six above one for one by name.
        /// </summary>
        public decimal NARTotal { get; set; }

        public decimal NAPTotal { get; set; }

        public decimal NPreARTotal { get; set; }

        public decimal NPreAPTotal { get; set; }

        public decimal NArapBalance { get; set; }

        public decimal NAparBalance { get; set; }

        public bool IsArapOverCredit { get; set; }
    }
}
