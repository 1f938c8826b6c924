/*
 * Backs a bill list page. Initialize defaults the date range and fixes SID at 2. It stores a
 * bill-type-specific key and a data provider built on the page parameters in Context, along with
 * an audit-status list. InitializeContext sends the client the date defaults, the bill type, a
 * warehouse caption picked by bill type, and a user setting. GetLoadUrl hands a bill type on to
 * SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractMaterial
{
    /// <summary>
    /// 委外材料出库/退库单 列表
    /// </summary>
    public class SelectSubcontractMaterial : SelectBillBaseController<SelectSubcontractMaterialPagerParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            string monthProceduteDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.StartDate = monthProceduteDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            // SID is forced to 2 on every Initialize, whatever value the parameters arrived with.
            base.pageParams.SID = 2;

            // The key joins a fixed prefix and the bill type. For example, 802 gives
            // "SelectSubcontractMaterialBill802", and an unset type of 0 gives "...Bill0".
            this.Context["SelectSubcontractMaterialBill"] = "SelectSubcontractMaterialBill" + base.pageParams.BillType;
            this.Context["DataSource"] = new SelectSubcontractMaterialDataProvider(base.pageParams);

            Context["auditlist"] = auditBindList();
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            string billtype = base.pageParams.BillType.ToString();

            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billtype);
            // The bill type is compared as text. Only exactly "802" gets the outbound-warehouse
            // caption; every other value, including 0, falls into the else branch.
            if(billtype == "802")
            {
                item.AddContext("ktype", "出库仓库");
            }
            else
            {
                item.AddContext("ktype", "入库仓库");
            }
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            BillLoadUrl header = SelectorUtilsService.GetLoadUrl(billtype);

            return header;
        }

        private IHashObjectList auditBindList()
        {
            // Passes false to the shared helper, which builds the list of audit-status choices for
            // this page.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }
}
