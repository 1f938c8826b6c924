/*
 * Supplies sale-order wording and picks the order-state list from the target PageParams.BillType.
 * Allot applications and purchase requests each get their own four states, purchase bills and
 * purchase orders share one list, and other types fall back to the base list. The quantity label
 * also changes for allot applications. Settings and OrderStateListItems both read PageParams, so
 * it must be assigned before BindContext runs.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    public class SaleOrderAsLoadBillProvider : LoadOrderBillProvider
    {
        public SaleOrderAsLoadBillProvider(ScriptContext context) : base(context)
        {

        }

        protected override ControlsName_LoadOrderBill Settings()
        {
            return new ControlsName_LoadOrderBill()
            {
                PageTitle = "销售订单列表",
                KFullname = "发货仓库",
                ReachDateName = "交货时间",
                QtyName = this.QtyName(),
                NoCompleteQtyName = "未销售出库数量"
            };
        }

        /// <summary>
        /// Only ALLOT_APPLY_VCHTYPE gets the allot-application wording; every other bill type gets
        /// the shipped-quantity label.
        /// </summary>
        private string QtyName()
        {
            if (this.PageParams.BillType == BillType.ALLOT_APPLY_VCHTYPE)
            {
                return "已调拨申请数量";
            }
            return "已发货数量";
        }

        private DropDownItemsModel OrderStateListItemsToBuyOrder()
        {
            var items = new DropDownItemsModel();
            items.AddItem(1, "已订购未完成", false, true);
            items.AddItem(2, "已完成订购", false, true);
            items.AddItem(3, "未完成订购", true, true);
            items.AddItem(4, "未订购", false, true);
            return items;
        }

        /// <summary>
        /// Unlike the other lists, here value 4 rather than value 3 gets true as the third
        /// argument.
        /// </summary>
        private DropDownItemsModel OrderStateListItemsToAllot()
        {
            var items = new DropDownItemsModel();
            items.AddItem(1, "已引用未完成调拨", false, true);
            items.AddItem(2, "已完成调拨", false, true);
            items.AddItem(3, "未完成调拨", false, true);
            items.AddItem(4, "未引用调拨", true, true);
            return items;
        }

        private TelriDor.Web.Models.DropDownItemsModel OrderStateListItemsToRequest()
        {
            var items = new TelriDor.Web.Models.DropDownItemsModel();
            items.AddItem(1, "已请购未完成", false, true);
            items.AddItem(2, "已完成请购", false, true);
            items.AddItem(3, "未完成请购", true, true);
            items.AddItem(4, "未请购", false, true);
            return items;
        }

        protected override TelriDor.Web.Models.DropDownItemsModel OrderStateListItems()
        {
            // BUY_VCHTYPE is tested before the switch but yields the same list that
            // BUYORDER_VCHTYPE gets inside it.
            if (this.PageParams.BillType == BillType.BUY_VCHTYPE)
            {
                return OrderStateListItemsToBuyOrder();
            }
            switch (this.PageParams.BillType)
            {
                case BillType.ALLOT_APPLY_VCHTYPE:
                    return OrderStateListItemsToAllot();
                case BillType.BUYREQUESTBILL_VCHTYPE:
                    return OrderStateListItemsToRequest();
                case BillType.BUYORDER_VCHTYPE:
                    return OrderStateListItemsToBuyOrder();
                default:
                    return base.OrderStateListItems();
            }
        }
    }
}
