/*
 * Page parameter type for the subcontract back bill page; it adds no members to
 * BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using Newtonsoft.Json;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    public class SubcontractBackBillPageParams : BillPageBaseParams
    {
        public SubcontractBackBillPageParams()
        { 
        }
    }
}
