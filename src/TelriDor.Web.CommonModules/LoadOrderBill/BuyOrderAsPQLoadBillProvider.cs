/*
 * Reuses the purchase-order labels and swaps only the order-state dropdown for four
 * inspection-sending states.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    public class BuyOrderAsPQLoadBillProvider : BuyOrderAsLoadBillProvider
    {
        public BuyOrderAsPQLoadBillProvider(ScriptContext context):base(context)
        {

        }

        /// <summary>
        /// Value 1 is the only item given true as the third argument, where the base list gives it
        /// to value 3.
        /// </summary>
        protected override TelriDor.Web.Models.DropDownItemsModel OrderStateListItems()
        {
            var items = new TelriDor.Web.Models.DropDownItemsModel();
            items.AddItem(1, "未完成送检", true, true);
            items.AddItem(2, "未引用送检", false, true);
            items.AddItem(3, "已引用未完成送检", false, true);
            items.AddItem(4, "已完成送检", false, true);
            return items;
        }
    }
}
