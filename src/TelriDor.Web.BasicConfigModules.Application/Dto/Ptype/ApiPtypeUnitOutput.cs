/*
 * Output record holding a code, a full name, an integer UID and a comment. UserCode and FullName
 * default to empty strings. The same four properties appear in PtypeUnitInput.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiPtypeUnitOutput : BillEntityDto
    {
        public string UserCode { get; set; } = string.Empty;
        public string FullName { get; set; } = string.Empty;
        public int UID { get; set; }
        public string Comment { get; set; } 
    }
}
