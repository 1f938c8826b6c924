using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Newtonsoft.Json;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherAddBill
{
    /// <summary>
    /// 描述应收款增加单页面下传唤参的结构
    /// </summary>
    public class GatherAddBillPagerParams : BillPageBaseParams
    {
    }
}
