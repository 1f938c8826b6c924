/*
 * Configures a bill picker used when raising a purchase or sale invoice. Initialize reads
 * pageParams.BillType to choose the source bill type list and which header panel is shown. It then
 * builds two data providers: one lists candidate bills from the month-processing date to the
 * current date, and one loads detail lines for the bills named in BillNumberIDs. InitializeContext
 * passes the same range and filters to the client, and InitConfigId picks a configuration id from
 * the invoice direction and InvoiceWay.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class InvoiceSelectBill : SelectBillBaseController<InvoiceSelectBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            int BillType = this.pageParams.BillType;
            string searchBillType = string.Empty;
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            //采购发票
            if (BillType == Convert.ToInt32(Models.BillType.INVOICE_BUY_VCHTYPE))
            {
                // Passed below as SearchBillType, this list bounds which source bill types a
                // purchase invoice can draw from.
                searchBillType = "6,34,161,804,805";
                this.Context["BuyHPanelVisible"] = true;
                this.Context["SaleHPanelVisible"] = false;
            }
            //销售发票
            else if (BillType == Convert.ToInt32(Models.BillType.INVOICE_SALE_VCHTYPE))
            {
                // The sale counterpart of the purchase list, with the sale panel shown instead.
                searchBillType = "215,11,12,45,46,160,305";
                this.Context["BuyHPanelVisible"] = false;
                this.Context["SaleHPanelVisible"] = true;
            }

            // For a BillType other than the two invoice kinds, searchBillType stays empty and
            // neither panel flag is set. The state filter is fixed at "0", while the customer,
            // supplier, bill and note filters come straight from the page parameters.
            this.Context["FillSelectBill"] = new FillInvoiceSelectBillDataSourceProvider(
                                new InvoiceSelectBillQueryParam()
                                {
                                    StartDate = StypeMonthProcSetting.MonthProcDate,
                                    EndDate = ApplicationUtil.GetCruDate(),
                                    SearchBillType = searchBillType,
                                    BillType = BillType,
                                    SID = this.pageParams.SID,
                                    PID = this.pageParams.PID,
                                    state = "0",
                                    BID = this.pageParams.BID,
                                    comment = this.pageParams.Comment,
                                    explain = this.pageParams.Explain,
                                    CID = this.pageParams.CID,
                                    InvoiceWay = this.pageParams.InvoiceWay
                                });

            this.Context["dataSourcePtype"] = new FillDetailsDataSourceProvider(
                                new InvoiceSelectBillDetailsQueryParam() { BillNumberIDs = this.pageParams.BillNumberIDs, BillTypes = this.pageParams.BillTypes, BillType = BillType });


            // True when the product classification setting is "1" or "999".
            this.Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");


            // The bill type is appended to the key, so a BillType of 3 gives "InvoiceSelectBill3"
            // and purchase and sale pickers get distinct values.
            this.Context["InvoiceSelectBill"] = "InvoiceSelectBill" + BillType;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // Same range as the bill query in Initialize, so the client shows the range that the
            // first listing used.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", ApplicationUtil.GetCruDate());
            item.AddContext("BillType", this.pageParams.BillType);
            item.AddContext("cid", Convert.ToString(this.pageParams.CID));
            item.AddContext("bid", this.pageParams.BID);
            item.AddContext("bfullname", Convert.ToString(this.pageParams.BFullName));
            item.AddContext("sFullName", Convert.ToString(this.pageParams.SFullName));
            item.AddContext("iscombination", UserConfigSetting.CombinAtionProduct);
            // True only for InvoiceWay 1, the same condition InitConfigId uses to pick the BYBILL
            // ids.
            item.AddContext("InvoiceWayByBill", this.pageParams.InvoiceWay == 1);
            // Sent as the string "1" or "0" rather than as a boolean.
            item.AddContext("hCostPrice", LimitSetting.LIMIT_CHECKCOSTPRICE ? "1" : "0");
            item.AddContext("totalmoneyVisible", UserConfigSetting.IsForeignCurrency);
            item.AddContext("showStype", UserConfigSetting.IfSType);
            item.AddContext("IsFreeItem", UserConfigSetting.IsFreeItem);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // InvoiceWay 1 maps to the BYBILL id and every other value to BYPTYPE; any bill type
            // other than the two invoice kinds gets an empty id.
            if (this.pageParams.BillType == (int)BillType.INVOICE_SALE_VCHTYPE)
            {
                if (this.pageParams.InvoiceWay == 1)
                {
                    return "SALEINVOICE_BYBILL";
                }
                else
                {
                    return "SALEINVOICE_BYPTYPE";
                }

            }
            else if (this.pageParams.BillType == (int)BillType.INVOICE_BUY_VCHTYPE)
            {
                if (this.pageParams.InvoiceWay == 1)
                {
                    return "BUYINVOICE_BYBILL";
                }
                else
                {
                    return "BUYINVOICE_BYPTYPE";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
