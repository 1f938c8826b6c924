/*
 * Wraps a single int PID as an IEntity, with no other fields or behavior.
 */
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand
{
    public class Brand_PTypeEntity : IEntity
    {
        public int PID { get; set; }
    }
}
