using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    public partial class ATypeDetailEntity : BillAtypeDetailEntity
    {
    }
}
