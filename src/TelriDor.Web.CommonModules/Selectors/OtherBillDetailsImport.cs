/*
 * Sets up a selector page for importing details from other bills. The offered bill types depend on
 * the kind of bill being built, as pageParams.billtype gives it. Initialize sets the date range
 * and feature flags from user settings, builds a code=name list of source bill types, and
 * registers two providers: one for the bill list and one for detail pages. The detail provider
 * starts with no bill selected. InitializeContext adds the bill type and a three-state filter for
 * bill status.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Selectors
{
    public class OtherBillDetailsImport : SelectBillBaseController<SelectOtherBillDetailsPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            DateTime time = DateTime.Now;
            // The range starts at the month-process date and ends today, formatted as yyyy-MM-dd.
            this.Context["starttime"] = StypeMonthProcSetting.MonthProcDate;
            this.Context["endtime"] = time.ToString("yyyy-MM-dd");

            this.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            
            this.Context["IfMngCargospace"] = UserConfigSetting.mngcargospace;
            // Buying at the opening balance is allowed only when the setting is on and the product
            // is not the S1 version.
            this.Context["allowbuyqc"] = UserConfigSetting.AllowBuyQC && !VersionInfo.IsS1Version();
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            this.Context["SysSettings_UseSerial"] = UserConfigSetting.SerialNumberFunction;
            // Same rule as elsewhere: Gridtype 1 or 4 shows tax columns, and 2 or 4 shows discount
            // columns.
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            this.Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            this.Context["IsShowqty"] = false;
            // This is a comma-separated list of code=name pairs. The branches below append to it
            // according to the kind of bill being built.
            string strBillType = @"300=销售订单,305=零售单,215=零售退货单,11=销售出库单,45=销售退货单,184=报价单
                ,301=采购订单,34=采购入库单,6=采购退货单,204=请购单,185=询价单
                ,22=调拨申请单,17=同价调拨单,21=变价调拨单,201=其他入库单,202=其他出库单,57=成本调价单";
            // Packet bills take assembly bill 16 whole and hide the IsShow part while showing the
            // store part.
            if (pageParams.billtype == (int)BillType.PACKET_VCHTYPE)
            {
                this.Context["IsShow"] = false;
                this.Context["StoreIsShow"] = true;
                strBillType = strBillType + ",16=组装拆卸单";
                if (SysDataSetting.ProdcutClassify != "0")
                {
                    strBillType = strBillType + ",705=完工验收单,804=委外完工验收单";
                }
            }
            else if (pageParams.billtype == (int)BillType.PRODUCE_MOUDLE_VCHTYPE)
            {
                this.Context["IsShow"] = false;
                this.Context["StoreIsShow"] = true;
                strBillType = strBillType + ",16=组装拆卸单,127=组装拆卸模板";
                this.Context["IsShowqty"] = false;
                if (SysDataSetting.ProdcutClassify != "0")
                {
                    strBillType = strBillType + ",705=完工验收单,804=委外完工验收单";
                }
            }
            else
            {
                this.Context["IsShow"] = true;
                this.Context["StoreIsShow"] = false;
                // Other bill kinds get assembly codes split into inbound and outbound lines, such
                // as 1601 and 1602. Change-price bills do not get the template codes 12701 and
                // 12702.
                strBillType = strBillType + ",1601=组装拆卸单-入库,1602=组装拆卸单-出库";
                if (pageParams.billtype != (int)BillType.CHANGE_PRICE_VCHTYPE)
                    strBillType = strBillType + ",12701=组装拆卸模板-入库,12702=组装拆卸模板-出库";
                // Completion-acceptance types are added only when ProdcutClassify is not "0".
                if (SysDataSetting.ProdcutClassify != "0")
                {
                    strBillType = strBillType + ",7051=完工验收单-产成品,7052=完工验收单-物料,8041=委外完工验收单-产成品,8042=委外完工验收单-物料";
                }
            }
            this.Context["billtypelist"] = strBillType;
            this.Context["DataSource"] = new OtherBillDetailsDataProvider(pageParams);
            // BillNumberId starts empty, so no detail rows belong to a bill until one is chosen.
            this.Context["DetailPagerDataSource"] = new OtherBillDetailsPagerDataSourceProvider(new OtherBillDetailsPageParam()
            {
                BillType = pageParams.billtype,
                BillNumberId = string.Empty,
                IsSumproduct = pageParams.IsSumproduct,
                Isimportprice = pageParams.Isimportprice

            });
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("billtype", pageParams.billtype);
            item.AddContext("billstate", OrderState().Items);
        }

        private DropDownItemsModel OrderState()
        {
            DropDownItemsModel dropDownItemsModelBillstate = new DropDownItemsModel();
            // The three status choices are 1 for all bills, 2 for drafts and 3 for posted bills.
            dropDownItemsModelBillstate.AddItem(1, "全部单据", false, true);
            dropDownItemsModelBillstate.AddItem(2, "草稿单据", false, true);
            dropDownItemsModelBillstate.AddItem(3, "已过账单据", false, true);

            return dropDownItemsModelBillstate;
        }
    }
}
