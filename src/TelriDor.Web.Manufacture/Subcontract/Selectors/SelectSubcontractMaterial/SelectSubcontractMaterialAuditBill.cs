/*
 * Backs the audit-side list page for the same bills. It differs from the draft list page in three
 * ways: it stores its provider under "SelectAuditBill" instead of "DataSource", it leaves SID as
 * it arrives, and it adds no audit-status list. Initialize defaults the date range before building
 * the provider. InitializeContext also sends a second caption pair chosen by bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractMaterial
{
    /// <summary>
    /// 委外材料出库/退库单 列表
    /// </summary>
    public class SelectSubcontractMaterialAuditBill : SelectBillBaseController<SelectSubcontractMaterialAuditBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            string monthProceduteDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.StartDate = monthProceduteDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();

            // For example, bill type 802 gives "SelectSubcontractMaterialAuditBill802".
            this.Context["SelectSubcontractMaterialAuditBill"] = "SelectSubcontractMaterialAuditBill" + base.pageParams.BillType;
            this.Context["SelectAuditBill"] = new SelectSubcontractMaterialAuditBillDataProvider(base.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            string billtype = base.pageParams.BillType.ToString();

            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billtype);
            // "802" maps to the outbound warehouse caption with the issue label. Any other text,
            // including "0", gets the inbound caption with the return label.
            if (billtype == "802")
            {
                item.AddContext("ktype", "出库仓库");
                item.AddContext("type", "发料");
            }
            else
            {
                item.AddContext("ktype", "入库仓库");
                item.AddContext("type", "退料");
            }
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            BillLoadUrl header = SelectorUtilsService.GetLoadUrl(billtype);

            return header;
        }
    }
}
