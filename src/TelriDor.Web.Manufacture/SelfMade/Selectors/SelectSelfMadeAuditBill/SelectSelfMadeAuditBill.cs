/*
 * Sets up a selector page for auditing self-made material bills. Initialize fills the page
 * parameters with a date range, hands them to a data provider stored in the page context, and sets
 * labels that depend on the bill type. InitializeContext sends the same dates and bill type to the
 * client.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeAuditBill
{
    public class SelectSelfMadeAuditBill : SelectBillBaseController<SelectSelfMadeAuditBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The range runs from the month-process date to today. Both dates are set before the
            // data provider below is built, because the provider keeps these same parameters.
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.Context["SelectAuditBill"] = new SelectSelfMadeAuditBillDataProvider(this.pageParams);
            this.Context["IsVisibleSType"] = false;

            // Only the two self-made material bill types set the etype and ktype labels; any other
            // bill type leaves both unset.
            if (this.pageParams.BillType == (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE)
            {

                this.Context["etype"] = "领料人";
                this.Context["ktype"] = "出库仓库";
            }
            else if (this.pageParams.BillType == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
            {

                this.Context["etype"] = "退料人";
                this.Context["ktype"] = "入库仓库";
            }
            // The key is the class name plus the bill type, so bill type 5 gives
            // "SelectSelfMadeAuditBill5".
            this.Context["SelectSelfMadeAuditBill"] = "SelectSelfMadeAuditBill" + this.pageParams.BillType;

        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", this.pageParams.BillType, false);

        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
}
