/*
 * Holds one currency row for Ajax serialization. The EntityClass attribute is set with
 * LowerCaseKey true.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.Common.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    public class AcCurrencyDto
    {
        public int CID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int BasisType { get; set; }

        public int SysRow { get; set; }

        public decimal Rate { get; set; }
    }
}
