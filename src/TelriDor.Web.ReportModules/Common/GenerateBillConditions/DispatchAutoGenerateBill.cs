/*
 * Prepares the dialog for generating bills from a dispatch source. It sets default texts, then
 * picks the title, tip, state text and saved settings by the requested bill type. When no saved
 * record is found, it falls back to a grid count of 100. It also publishes the generation-scope
 * options and both bill type identifiers for the page script.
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
    public class DispatchAutoGenerateBill : ParamsPagerController<DispatchAutoGenerateBillParam>
    {
        private IPublicAppService publicAppService;
        public DispatchAutoGenerateBill()
        {
            // Resolved once per controller instance and used only to load the saved generation
            // record.
            publicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Defaults for the posted-bill state and an empty tip. The send-bill branch below
            // overrides both.
            this.Context["genBillStateText"] = "生成为过账单据";
            this.Context["tipText"] = "";
            this.Context["genScopeList"] = GetGenScopeList(this.pageParams.BillType, this.pageParams.PageID);
            Galbenia.Web.Script.IHashObject entity = null;


            // The integer BillType is matched by comparing it with each enum member's
            // GetHashCode(). For any type other than these two, no title is set and entity stays
            // null.
            if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_QCBILL_VCHTYPE.GetHashCode())
            {
                this.Context["title"] = "生成完工验收单";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_QCBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE.GetHashCode())//自制派工
            {
                this.Context["tipText"] = "中止明细行、已完成送检明细行、未审核、无车间、不启用以及免检商品、严格工序最后一道工序未移交不会生成送检单";
                this.Context["title"] = "生成生产送检单";
                this.Context["genBillStateText"] = "生成为已审核单据";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);

            }
            // Covers both a missing saved record and an unmatched bill type, giving the page a
            // grid count of 100.
            if (entity == null)
            {
                entity = new HashObject();
                entity["gridcount"] = 100;
            }
            this.Context["Entity"] = entity;
            this.Context["SourceBilltype"] = this.pageParams.PageID; //源表billtype
            this.Context["BillType"] = this.pageParams.BillType;     //单据Billtype
        }

        private string GetGenScopeList(Int32 billType, string PageID)
        {
            string strGenScopeList = string.Empty;
            // Send bills get only codes 0, 3 and 4. Every other type also gets codes 1 and 2. The
            // list is "code=label" pairs separated by commas.
            if (billType == BillType.SELFMADE_PQSENDBILL_VCHTYPE.GetHashCode())
            {
                strGenScopeList = "0=生产车间,3=经手人,4=部门";
            }
            else
            {
                strGenScopeList = "0=生产车间,1=出库仓库,2=入库仓库,3=经手人,4=部门";
            }
            return strGenScopeList;
        }
    }
    [Serializable]
    public class DispatchAutoGenerateBillParam : PageBaseParams
    {
        public Int32 BillType { get; set; }
        public String PageID { get; set; }
    }
}
