/*
 * Prepares the dialog for generating bills from a task source. It sets default texts and the
 * generation-scope options, then branches over six bill types. Each branch sets a title and loads
 * the saved generation record, and the two send-bill types also set a tip and the approved-bill
 * state text. A missing record or an unmatched type falls back to a grid count of 100. The source
 * page id and the bill type are also written to the context.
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
    public class TaskAutoGenerateBill : ParamsPagerController<TaskAutoGenerateBillParam>
    {
        private IPublicAppService publicAppService;
        public TaskAutoGenerateBill()
        {
            publicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Defaults for posted bills with no tip. Only the two send-bill branches replace them.
            this.Context["genBillStateText"] = "生成为过账单据";
            this.Context["tipText"] = "";
            this.Context["genScopeList"] = GetGenScopeList(this.pageParams.BillType, this.pageParams.PageID);
            Galbenia.Web.Script.IHashObject entity = null;


            // Each branch compares the integer BillType with an enum member's GetHashCode() and
            // loads the record for that same member. A type matching none of the six leaves the
            // title unset and entity null.
            if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_QCBILL_VCHTYPE.GetHashCode())
            {
                this.Context["title"] = "生成完工验收单";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_QCBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_REJECTBILL_VCHTYPE.GetHashCode())
            {
                this.Context["title"] = "生成生产拒收单";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_REJECTBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE.GetHashCode())//自制派工
            {
                this.Context["tipText"] = "中止明细行、已完成送检明细行、未审核、无车间、不启用以及免检商品、启用工序流程行不会生成送检单";
                this.Context["title"] = "生成生产送检单";
                this.Context["genBillStateText"] = "生成为已审核单据";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);

            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE.GetHashCode())//外派加工订单
            {
                this.Context["tipText"] = "中止明细行、已完成送检明细行、未审核、无委外加工单位、不启用以及免检商品不会生成送检单";
                this.Context["title"] = "生成委外送检单";
                this.Context["genBillStateText"] = "生成为已审核单据";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_MATERIALBILL_VCHTYPE.GetHashCode())
            {
                this.Context["title"] = "生成领料单";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_MATERIALBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            else if (pageParams.BillType == TelriDor.Web.Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE.GetHashCode())
            {
                this.Context["title"] = "生成退料单";
                entity = this.publicAppService.GetGeBillRecord(TelriDor.Web.Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE, pageParams.PageID, TelriDor.Web.SessionManager.EID);
            }
            // Applies both when the service finds no saved record and when no branch matched, so
            // the page always receives an Entity.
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
            // Material, material-return and self-made send bills share workshop, handler and
            // department, codes 0, 3 and 4. Subcontract send bills use code 5 instead of 0, so
            // they get "5=…,3=…,4=…".
            if (billType == BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE.GetHashCode() ||
                billType == BillType.SELFMADE_MATERIALBILL_VCHTYPE.GetHashCode() ||
                billType == BillType.SELFMADE_PQSENDBILL_VCHTYPE.GetHashCode())
            {
                strGenScopeList = "0=生产车间,3=经手人,4=部门";
            }
            else if (billType == BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE.GetHashCode())
            {
                strGenScopeList = "5=委外加工单位,3=经手人,4=部门";
            }
            else
            {
                // Every remaining type gets all six codes, 0 to 5, in that order.
                strGenScopeList = "0=生产车间,1=出库仓库,2=入库仓库,3=经手人,4=部门,5=委外加工单位";
            }
            return strGenScopeList;
        }
    }
    [Serializable]
    public class TaskAutoGenerateBillParam : PageBaseParams
    {
        public Int32 BillType { get; set; }
        public String PageID { get; set; }
    }
}
