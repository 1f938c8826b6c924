/*
 * Base for providers that fill the order-loading page's script context. Subclasses give labels
 * through Settings and may replace the order-state list. BindContext joins both with PageParams
 * into named context entries, so PageParams has to be assigned before BindContext is called.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    public abstract class LoadOrderBillProvider : ILoadOrderBillProvider
    {
        private ScriptContext context;
        public LoadOrderBillPageParam PageParams { get; set; }

        public LoadOrderBillProvider(ScriptContext context)
        {
            this.context = context;
        }

        public void BindContext()
        {
            var settings = this.Settings();
            // The target BillType as an int is sent to the page and drives the three flags at the
            // end.
            int sourceBillType = (int)this.PageParams.BillType;
            this.context["Title"] = settings.PageTitle;
            this.context["Kname"] = settings.KFullname;
            this.context["ReachDateName"] = settings.ReachDateName;
            this.context["Qtyname"] = settings.QtyName;
            var orderStateListItems = this.OrderStateListItems();
            // The dropdown goes into three separate entries: its items, its default value and its
            // display text.
            this.context["OrderState"] = orderStateListItems.Items;
            this.context["OrderStateValue"] = orderStateListItems.DefaultValue;
            this.context["OrderStateText"] = orderStateListItems.DisplayText;

            this.context["SourceBillType"] = sourceBillType;
            this.context["NoCompleteQtyName"] = settings.NoCompleteQtyName;
            this.context["IsFreeItem"] = UserConfigSetting.IsFreeItem;

            // Example: BillType 34 gives ShowCID false, since 34 is one of the five listed types;
            // any type not listed gets true.
            this.context["ShowCID"] = !(sourceBillType == 107 || sourceBillType == (int)BillType.BUYORDER_VCHTYPE || sourceBillType == 22 || sourceBillType == 204 || sourceBillType == 34);
            // True for source type 11 whatever is being loaded, or for 34 only when purchase
            // orders are being loaded.
            this.context["NoCompleteQtyDisplay"] = (sourceBillType == 34 && (int)PageParams.OrderBillType == (int)BillType.BUYORDER_VCHTYPE) || sourceBillType == 11;
            // True only when sale orders are loaded into a bill of type 34 or of the
            // purchase-order type.
            this.context["IsBuyUseSaleOrder"] = ((sourceBillType == 34 || sourceBillType == (int)BillType.BUYORDER_VCHTYPE) && (int)PageParams.OrderBillType == (int)BillType.SALEORDER_VCHTYPE);
        }

        protected abstract ControlsName_LoadOrderBill Settings();

        /// <summary>
        /// Default four states for providers that do not override; only value 3 gets true as the
        /// third argument.
        /// </summary>
        protected virtual DropDownItemsModel OrderStateListItems()
        {
            var items = new DropDownItemsModel();
            items.AddItem(1, "已引用未完成订单", false, true);
            items.AddItem(2, "已完成订单", false, true);
            items.AddItem(3, "未完成订单", true, true);
            items.AddItem(4, "未引用订单", false, true);
            return items;
        }

    }
}
