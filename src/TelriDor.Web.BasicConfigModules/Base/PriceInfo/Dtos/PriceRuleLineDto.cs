/*
 * Serializable paging parameters carrying filters for price-rule lines: code, name, type, bill
 * index, state and comment, plus maker, auditor and vitiator ids and three begin/end pairs of date
 * strings. Integer filters are 0 and string filters null when the caller omits them.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos
{
    [System.SerializableAttribute()]
    public class PriceRuleLineDto : PageBaseParams
    {
        public string Pusercode
        {
            get; set;
        }
        public string Pfullname
        {
            get; set;
        }
        public int Pstype
        {
            get; set;
        }
        public int Ppricebillindexid
        {
            get; set;
        }
        public int Pstate                  
        {
            get; set;
        }
        public string Pcomment                                                                                                                                               
        {
            get; set;
        }
        public int Pmaker
        {
            get; set;
        }
        /// <summary>
        /// Dates stay as strings here; nothing in this class parses them or checks that a begin
        /// value comes before its end.
        /// </summary>
        public string PmakerbeginDate
        {
            get; set;
        }
        public string PmakerendDate
        {
            get; set;
        }
        public int Pauditor
        {
            get; set;
        }
        public string PvaildbeginDate
        {
            get; set;
        }
        public string PvaildendDate
        {
            get; set;
        }
        public int Pvitiator
        {
            get; set;
        }
        public string PdeletedbaginDate
        {
            get; set;
        }
        public string PdeletedendDate
        {
            get; set;
        }
    }
}
