/*
 * Prepares the page that generates subcontract bills automatically. The constructor resolves the
 * public app service. Initialize picks a title and loads the saved generation record for the
 * current employee, for the receive, reject or PQ-send bill type. It then publishes those with the
 * state text, the scope options, the source page ID and the bill type into Context for the page
 * script.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractAutoGenerateBill
{
    public class SubcontractAutoGenerateBill : ParamsPagerController<SubcontractAutoGenerateBillParam>
    {
        private IPublicAppService publicAppService;
        public SubcontractAutoGenerateBill()
        {
            // Resolved once per controller instance and used by Initialize to load the saved
            // record.
            publicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            this.Context["genBillStateText"] = this.genBillStateText(pageParams.BillType, pageParams.PageID);
            this.Context["tipText"] = "";
            this.Context["genScopeList"] = GetGenScopeList(pageParams.BillType, pageParams.PageID);
            IHashObject result = null;
            // Only the three listed bill types get a title and a stored record. Any other BillType
            // leaves the title unset and the result null.
            if (pageParams.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                Context["title"] = ("生成完工验收单");
                result = publicAppService.GetGeBillRecord(BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }
            else if (pageParams.BillType == (int)BillType.SUBCONTRACT_REJECTBILL_VCHTYPE)
            {
                Context["title"] = ("生成质检退回通知单");
                result = publicAppService.GetGeBillRecord(BillType.SUBCONTRACT_REJECTBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }
            else if (pageParams.BillType == (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)
            {
                Context["title"] = ("生成委外加工送检单");
                result = publicAppService.GetGeBillRecord(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }
            // When no record exists, or the bill type is not matched, a default entity with
            // gridcount 100 is used.
            if (result == null)
            {
                result = new HashObject();
                result["gridcount"]= 100;
            }
            this.Context["Entity"] = result;
            this.Context["SourceBilltype"] = pageParams.PageID;
            this.Context["BillType"] = pageParams.BillType;
        }

        /// <summary>
        /// Bill type 727 yields the text for generating bills in audited state. Every other type
        /// yields the text for posted state.
        /// </summary>
        private string genBillStateText(int billType, string PageID)
        {
            string tipText = string.Empty;
            if (billType == 727)
            {
                tipText = ("生成为审核单据");
            }
            else
            {
                tipText = ("生成为过账单据");
            }
            return tipText;
        }
        /// <summary>
        /// Returns "value=label" pairs separated by commas. Bill type 727 offers only handler (1)
        /// and department (2). Other types also offer option 0, the subcontract processing unit.
        /// </summary>
        private string GetGenScopeList(int billType, string PageID)
        {
            string scope = string.Empty;
            if (billType == 727)
            {
                scope = "1=经手人,2=部门";
            }
            else
            {
                scope = "0=委外加工单位,1=经手人,2=部门";
            }
            return scope;
        }
    }
}
