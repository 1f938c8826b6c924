/*
 * Sets up the audit-choice dialog for generating purchase inspection bills. It uses fixed texts
 * and loads the saved generation record for the bill type and page.
 */
using System;
using Galbenia.Web.Script;
using Galbenia;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Logger;

namespace TelriDor.Web.ReportModules.Common.GenerateBillConditions
{
    public class SelectIsAuditCondition : ParamsPagerController<SelectIsAuditConditionParam>
    {
        private IPublicAppService publicAppService;
        public SelectIsAuditCondition()
        {
            publicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            this.Context["genBillStateText"] = "生成为已审核单据";
            this.Context["title"] = "生成采购质检单";
            // BillType is converted with ToBillType before the lookup. Whatever the service
            // returns, null included, goes to the page without a default.
            this.Context["Entity"] = this.publicAppService.GetGeBillRecord(this.pageParams.BillType.ToBillType(), pageParams.PageID, TelriDor.Web.SessionManager.EID);
        }
    }
    [Serializable]
    public class SelectIsAuditConditionParam : PageBaseParams
    {
        public Int32 BillType { get; set; }
        public String PageID { get; set; }
    }
}
