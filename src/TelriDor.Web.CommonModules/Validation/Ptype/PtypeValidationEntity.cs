/*
 * Holds one Bas_PType row read by the validator queries. SerialCount is selected as serialLength
 * to fill SerialLength, and the narrower queries leave unselected properties at their defaults.
 */
namespace TelriDor.Web.CommonModules.Validation.Ptype
{
    public class PtypeValidationEntity
    {
        public int SerialLength { get; set; }
        public bool IfSerial { get; set; }
        public int CostingMethod { get; set; }
        public int Pid { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int Sonnum { get; set; }
        public bool Deleted { get; set; }
        public bool Stopbuy { get; set; }

        public bool IsCombinationProduct { get; set; }
        public bool IsService { get; set; }
    }
}
