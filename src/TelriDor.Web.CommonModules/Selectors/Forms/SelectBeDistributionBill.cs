/*
 * Sets up the selector for bills that share distributed fees. Initialize sets the date range to
 * run from the month-processing date to today and creates two providers: one for the bill list and
 * one for bill details. The grid-type setting decides whether discount and tax columns are shown.
 * InitConfigId chooses a configuration ID for buy-side or sale-side shared-fee bills.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.Web;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectBeDistributionBill : SelectBillBaseController<SelectSharedBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            int billType = this.pageParams.BillType;
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();

            this.Context["DataSource"] = new FillSharedSelectBillDataSourceProvider(this.pageParams);
            // The details provider starts with no bill numbers selected. It carries the allowed
            // bill types and the current bill type so it can filter once bills are chosen.
            this.Context["dataSourcePtype"] = new FillSharedDetailsDataSourceProvider(new SelectSharedBillDetailsQueryParam()
            {
                BillNumberIDs = ""
                ,
                BillTypes = this.pageParams.BillTypes
                ,
                BillType = billType
            });

            // Grid type 4 turns on both discount and tax, 2 turns on discount only, and 1 turns on
            // tax only. Any other value turns on neither.
            this.Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            this.Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);


        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);


        }

        /// <summary>
        /// Purchase shared-fee bills map to "INSHAREDFEE" and sales shared-fee bills map to
        /// "OUTSHAREDFEE". Every other bill type gets an empty ID.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            if (pageParams.BillType == (int)BillType.BUYSHAREFEEBILL_VCHTYPE) { return "INSHAREDFEE"; }
            else if (pageParams.BillType == (int)BillType.SALESHAREFEEBILL_VCHTYPE) { return "OUTSHAREDFEE"; }

            return "";
        }

    }
}
