/*
 * Builds voucher rows from the bill's items in two passes over the AtypeItemAtuo lookup. The first
 * pass uses the default arguments. The second passes true both to the lookup and to
 * ItemDetailProcessItemVoucher, and it also sets Direction.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using SqlSugar;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    public class ItemVoucherBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            TemplateOrder += this.ItemAtuoProcess;
            TemplateOrder += this.ItemAtuoProcess1;
        }

        protected override void ItemAtuoProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            var list = AtypeUtilis.AtypeItemAtuo(voucherInfo);
            QueryUtilis.ItemDetailProcessItemVoucher(this, config, list);
        }
        /// <summary>
        /// This method is not an override, so it runs only because TemplateRowSort adds it after
        /// ItemAtuoProcess.
        /// </summary>
        protected void ItemAtuoProcess1()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            var list = AtypeUtilis.AtypeItemAtuo(voucherInfo,true);
            QueryUtilis.ItemDetailProcessItemVoucher(this,config, list,true);
        }
    }
}
