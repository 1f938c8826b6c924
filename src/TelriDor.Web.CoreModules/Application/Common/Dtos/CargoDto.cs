/*
 * Cargo ID and full-name pair, tagged EntityClass(LowerCaseKey = true) like the other DTOs here.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class CargoDto
    {
       public int CargoID { get; set; }
       public string CargoFullName { get; set; }
    }
}
