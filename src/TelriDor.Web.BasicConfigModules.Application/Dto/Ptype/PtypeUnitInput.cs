/*
 * Input counterpart of ApiPtypeUnitOutput with the same four properties; UserCode and FullName
 * default to empty strings.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    public class PtypeUnitInput : BillEntityDto
    {
        public string UserCode { get; set; }= string.Empty; 
        public string FullName { get; set; } = string.Empty;
        public int UID { get; set; }
        public string Comment { get; set; }
    }
}
