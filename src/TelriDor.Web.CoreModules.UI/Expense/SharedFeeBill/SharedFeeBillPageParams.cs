/*
 * Page parameters for the shared-fee bill pages, all of them from BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Expense.SharedFeeBill
{
    public class SharedFeeBillPageParams : BillPageBaseParams
    {
       
    }

    
    
}
