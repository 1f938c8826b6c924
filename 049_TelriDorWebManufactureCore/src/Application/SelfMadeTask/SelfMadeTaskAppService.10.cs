using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
    }
}
