/*
 * Supplies purchase-order wording for the order-loading page's labels and keeps the base
 * order-state list as it is.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    public class BuyOrderAsLoadBillProvider : LoadOrderBillProvider
    {
        public BuyOrderAsLoadBillProvider(ScriptContext context) : base(context)
        {

        }

        protected override ControlsName_LoadOrderBill Settings()
        {
            return new ControlsName_LoadOrderBill()
            {
                PageTitle = "采购订单列表",
                KFullname = "入货仓库",
                ReachDateName = "到货时间",
                QtyName = "已收货数量",
                NoCompleteQtyName = "未采购入库数量"
            };
        }

        /// <summary>
        /// Only delegates to the base list; BuyOrderAsPQLoadBillProvider overrides it again with
        /// inspection states.
        /// </summary>
        protected override TelriDor.Web.Models.DropDownItemsModel OrderStateListItems()
        {
            return base.OrderStateListItems();
        }
    }
}
