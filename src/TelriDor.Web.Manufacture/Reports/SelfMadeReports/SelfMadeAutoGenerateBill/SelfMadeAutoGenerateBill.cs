/*
 * Prepares a page that generates follow-on bills from a source page. The requested BillType picks
 * the title and the saved generation record, which is fetched through IPublicAppService for the
 * current user. Helper methods supply the state text and the scope options. When no record is
 * found, a default with gridcount 100 is used.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeAutoGenerateBill
{
    public class SelfMadeAutoGenerateBill : ParamsPagerController<SelfMadeAutoGenerateBillParam>
    {
        IPublicAppService publicAppService;
        public SelfMadeAutoGenerateBill()
        {
            publicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["genBillStateText"] = genBillStateText(pageParams.BillType, pageParams.PageID);
            Context["tipText"] = "";
            Context["genScopeList"] = GetGenScopeList(pageParams.BillType, pageParams.PageID);
            IHashObject Entity = null;
            // A bill type other than the three handled here sets no title and always falls back to
            // the default entity below.
            if (pageParams.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                Context["title"] = "生成完工验收单";
                Entity = publicAppService.GetGeBillRecord(BillType.SELFMADE_RECEIVEBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }
            else if(pageParams.BillType == 729)
            {
                Context["title"] = "生成质检退回通知单";
                Entity = publicAppService.GetGeBillRecord(BillType.SELFMADE_REJECTBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }
            else if (pageParams.BillType == 727)
            {
                Context["title"] = "生成生产送检单";
                Entity = publicAppService.GetGeBillRecord(BillType.SELFMADE_PQSENDBILL_VCHTYPE, pageParams.PageID, SessionManager.EID);
            }

            // A missing saved record is replaced by a new one with gridcount 100, so the page
            // always receives an Entity.
            if(Entity is null)
            {
                Entity = new HashObject();
                Entity["gridcount"] = 100;
            }
            Context["Entity"] = Entity;
            Context["SourceBilltype"] = pageParams.PageID;
            Context["BillType"] = pageParams.BillType;
        }

        /// <summary>
        /// Bill type 727 gets the "generate as audited bill" text, and every other type gets the
        /// "generate as posted bill" text. PageID is not used.
        /// </summary>
        private string genBillStateText(int billType, string PageID)
        {
            var result = string.Empty;
            if (billType == 727)
            {
                result = "生成为审核单据";
            }
            else
            {
                result = "生成为过账单据";
            }
            return result;
        }

        /// <summary>
        /// Returns key=label pairs separated by commas. Type 727 offers keys 1 and 2 only; other
        /// types also offer key 0 for the production workshop.
        /// </summary>
        private string GetGenScopeList(int billType, string PageID)
        {
            var result = string.Empty;
            if(billType == 727)
            {
                result = "1=经手人,2=部门";
            }
            else
            {
                result = "0=生产车间,1=经手人,2=部门";
            }
            return result;
        }
    }

    /// <summary>
    /// Carries the target bill type and the source page ID. PageID is also put in Context as
    /// SourceBilltype.
    /// </summary>
    [Serializable]
    public class SelfMadeAutoGenerateBillParam : PageBaseParams
    {
        public int BillType { get; set; }
        public string PageID { get; set; }
    }
}
