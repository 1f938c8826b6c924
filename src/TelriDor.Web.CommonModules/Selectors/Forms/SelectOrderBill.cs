/*
 * Sets up an order-bill picker. Initialize puts the date range, the source and order bill types
 * and the currency list into context. It derives money-bill flags from the source type, picks a
 * layout key and captions by order type, clears the audit filter, and only then builds the data
 * provider. InitializeContext adds the audit list, deposit captions worded for the receiving or
 * paying side, and the order-state drop-down with its default. GetLoadUrl lets the client ask
 * where a chosen bill is loaded.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectOrderBill: SelectBillBaseController<SelectOrderBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            base.Context["SourceBillType"] = base.pageParams.SourceBillType;
            base.Context["IsLoadSelf"] = base.pageParams.IsLoadSelf;
            base.Context["OrderBillType"] = base.pageParams.OrderBillType;

            // A source type of S, SSeal, SCommon or 190 marks a money bill. This one flag turns on
            // the undeposited check, hides the audit state, and makes the default audit value
            // OriginalDraft instead of 0.
            bool isMoneyBill = (base.pageParams.SourceBillType == (int)BillType.S || base.pageParams.SourceBillType == (int)BillType.SSeal || base.pageParams.SourceBillType == (int)BillType.SCommon  || base.pageParams.SourceBillType == 190);
            base.Context["IsMoneyBill"] = isMoneyBill;
            base.Context["IsUndepositCheck"] = isMoneyBill;
            base.Context["ShowAuditState"] = !isMoneyBill;
            base.Context["AuditDefaultValue"] = isMoneyBill ? (int)AuditStatusOfNoAudit.OriginalDraft : 0;

            base.Context["Currencies"] = GetCurrencies();
            base.Context["cid"] = base.pageParams.Cid;
            //销售订单= 300,组合品销售订单=313
            if (base.pageParams.OrderBillType == 301)
            {
                base.Context["selectorderbill"] = "selectorderbill01";
                base.Context["repname"] = "采购订单列表";
                base.Context["ktitle"] = "入货仓库：";
                base.Context["datetitle"] = "到货时间";
                base.Context["qtyname"] = "已收货数量";
            }
            else if (base.pageParams.OrderBillType == 313)
            {
                base.Context["selectorderbill"] = "selectorderbill02";
                base.Context["repname"] = "组合品销售订单列表";
                base.Context["ktitle"] = "出货仓库：";
                base.Context["datetitle"] = "交货时间";
                base.Context["qtyname"] = "已发货数量";
            }
            else if (base.pageParams.OrderBillType == 300)
            {
                base.Context["selectorderbill"] = "selectorderbill03";
                base.Context["repname"] = "销售订单列表";
                base.Context["ktitle"] = "出货仓库：";
                base.Context["datetitle"] = "交货时间";
                base.Context["qtyname"] = "已发货数量";
                base.Context["qtyname"] = "已发货数量";
            }
            else if (base.pageParams.OrderBillType == 314)
            {
                base.Context["selectorderbill"] = "selectorderbill04";
                base.Context["repname"] = "销售订单列表";
                base.Context["ktitle"] = "出货仓库：";
                base.Context["datetitle"] = "交货时间";
                base.Context["qtyname"] = "已发货数量";
                base.Context["qtyname"] = "已发货数量";
            }
            //知识库调整,不管什么类型订单审核状态字段查询错误 所以把审核状态设置为空
            base.pageParams.IfAudit = "";

            // Built after IfAudit is cleared, so the provider starts with an empty audit filter.
            base.Context["SelectOrderBillDs"] = new SelectOrderBillDataProvider(pageParams);
        }

        /// <summary>
        /// When the source type matches S or 16, or the order type matches SO, the caption is
        /// "deposit actually received"; otherwise it is "deposit actually paid".
        /// </summary>
        private string GetTotalinmoneyCaption(int sourceBillType, int orderBillType)
        {
            if (sourceBillType.IsContain((int)BillType.S, 16) || orderBillType.IsContain((int)BillType.SO))
                return "订金实收金额";

            return "订金实付金额";
        }

        /// <summary>
        /// Uses the same test as GetTotalinmoneyCaption, so the "not received" and "not paid"
        /// wording always agrees with the deposit caption.
        /// </summary>
        private string GetUnpaidDepositCaption(int sourceBillType, int orderBillType)
        {
            if (sourceBillType.IsContain((int)BillType.S, 16) || orderBillType.IsContain((int)BillType.SO))
                return "未收";
            return "未付";
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            
            item.AddContext("auditlist", auditBindList(), false);
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);
            int[] sourceBillType = { 301, 300 };
            // A source type of 301 or 300 defaults the filter to 4, which is "orders not yet
            // referenced" in OrderState. Any other type gets 0, which matches none of the four
            // items.
            int orderState = base.pageParams.SourceBillType.IsContain(sourceBillType) ? 4 : 0;

            item.AddContext("TotalInMoneyCaption", GetTotalinmoneyCaption(base.pageParams.SourceBillType, base.pageParams.OrderBillType), false);
            item.AddContext("UnpaidDepositCaption", GetUnpaidDepositCaption(base.pageParams.SourceBillType, base.pageParams.OrderBillType), false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("OrderState", OrderState().Items, false);
            item.AddContext("Default_SelectOrderState", orderState, false);
        }

        /// <summary>
        /// Four states numbered 1 to 4, none marked as the default; the preselected value comes
        /// from Default_SelectOrderState.
        /// </summary>
        private DropDownItemsModel OrderState()
        {
            DropDownItemsModel ddl = new DropDownItemsModel();
            ddl.AddItem(1, "已引用未完成订单", isDefault: false, enable: true);
            ddl.AddItem(2, "已完成订单", isDefault: false, enable: true);
            ddl.AddItem(3, "未完成订单", isDefault: false, enable: true);
            ddl.AddItem(4, "未引用订单", isDefault: false, enable: true);

            return ddl;
        }
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
        /// <summary>
        /// Returns the undeleted currencies with the highest cid first. Unlike the draft picker's
        /// list, no blank row is added.
        /// </summary>
        public IHashObjectList GetCurrencies()
        {
            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency 
                        WHERE Deleted = 0 order by CID desc";
            using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var data = idx.Select(sql);
                return data;
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
