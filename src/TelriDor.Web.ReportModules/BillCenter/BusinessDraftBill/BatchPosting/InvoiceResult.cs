/*
 * Page controller that copies the bills, audit type and source page from its parameters into the
 * view context, and exposes web methods that batch-audit or batch-delete invoice bills. Each
 * method resolves the invoice bill service, binds it to one bill type, then forwards the list to
 * the service.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;
using Newtonsoft.Json;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public class InvoiceResult : ParamsPagerController<BatchPassPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["BillData"] = base.pageParams.Bills;
            this.Context["audiotype"] = this.pageParams.Audiotype;
            this.Context["pagefrom"] = this.pageParams.PageFrom;
        }

        [WebMethod]
        public IList<ResultOutput> BatchAudit(List<InvoiceAuditBill> BillList, int ifAudit)
        {
            var service = this.Resolve<IInvoiceBillAppService>();
            // The first bill's type is bound for the whole list, so a list mixing types is handled
            // as the first bill's type; an empty list falls back to 162.
            service.Bind((BillType)(BillList.Count > 0 ? BillList[0].BillType : 162));
            var batchObj = new InvoiceBatchAudit
            {
                Auditor = SessionManager.EID,
                IfAudit = ifAudit,
                BillList = BillList,
                CheckTime = DateTime.Now
            };
            // An ifAudit of 0 clears the auditor to 0 and the check time to null instead of
            // stamping the session operator and the current time.
            if (ifAudit == 0)//选择反审核
            {
                batchObj.Auditor = 0;
                batchObj.CheckTime = null;
            }

            return service.BatchAudit(batchObj);
        }

        [WebMethod]
        public IList<ResultOutput> BatchDelete(List<InvoiceAuditBill> BillList)
        {
            var service = this.Resolve<IInvoiceBillAppService>();
            service.Bind((BillType)(BillList.Count > 0 ? BillList[0].BillType : 162));
            return service.BatchDelete(BillList);
        }
    }
}
