/*
 * Page that adds nothing of its own: Initialize only calls the base, so all behaviour comes from
 * Page.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public class GenerateResult : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
