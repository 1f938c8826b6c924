
/*
 * Holds a product unit's id, user code, full name, comment and an operation type string.
 */
namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos
{
    public class PtypeUnitDto
    {
        public int UId { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        public string OpType { get; set; }
    }
}
