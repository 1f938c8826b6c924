/*
 * Builds voucher lines for a purchase price-difference bill with the same BaseBill builders as the
 * return bill, but subscribes them goods-first: stock, cost, tax, discount, account list, then the
 * payable line. Goods amounts come from Bill_BuyGoodsExchangeBill detail rows, whose sign depends
 * on InOrOut, and header amounts come from Bill_BuyIndex. Direction is set on the account-list,
 * discount and payable lines and left off the stock, cost and tax lines, which is the reverse of
 * the return bill.
 */
using System.Collections.Generic;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;




namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Buy
{
    /// <summary>
    /// 购货价差单
    /// 商品 1403 制 3101
    /// 优惠金额 6603 制 商品
    /// 往来单位 制 商品&优惠金额
    /// </summary>
    public class BuyGoodsExchangeBill:BaseBill
    {

        /// <summary>
        /// 作为区分，购货差价转味邮费单，购货价差单将不存在重新选择价格的功能
        /// </summary>
        protected override void TemplateRowSort()
        {
            // The delegate runs handlers in subscription order, so the goods lines are produced
            // before the tax, discount, account-list and payable lines.
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemPtypeCostAutoProcess;
            TemplateOrder += ItemManuaSelectionProcess1;//22210101 税金额
            TemplateOrder += ItemManuaSelectionProcess2;//6603 优惠金额
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemIndexBtypeProcess;
        }

        /// <summary>
        /// 往来账科目
        /// </summary>
        protected override void ItemDetailAccountProcess()
        {


            // The header table and account source match the return bill's builder, but this one
            // also sets Direction.
            LineConfig relyConfig = new LineConfig(true);
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.Direction = true;

            var lstAccount = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this,
                relyConfig,
                lstAccount,
                "Bill_BuyIndex"
                );

        }

        /// <summary>
        /// 购货表.优惠金额 借方科目
        /// </summary>
        protected override void ItemManuaSelectionProcess2()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.Direction = true;
            LineDefaultAtype defaultLine = new LineDefaultAtype()
            {
                UserCode = "6603",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, relyConfig, defaultLine, "Bill_BuyIndex");
        }

        /// <summary>
        /// 购货表.主客往 借方科目 OA
        /// </summary>
        protected override void ItemIndexBtypeProcess()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.Direction = true;
            // Same net payable formula as the return bill: the bill total minus the discount minus
            // TotalInMoney, computed on both plain and N-prefixed columns.
            LineDefaultAtype defaultLine = new LineDefaultAtype()
            {
                UserCode = "220201",
                SqlText = "main.TotalMoney- main.PreferenceMoney-main.TotalInMoney",
                NSqlText = "main.NTotalMoney- main.NPreferenceMoney-main.NTotalInMoney "
            };

            QueryUtilis.ProcessForOneTable(this, relyConfig, defaultLine, "Bill_BuyIndex");
        }

        /// <summary>
        /// 1403 取建议数
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            // The stock line keeps CheckPtype and ValidQty at their constructor values, while the
            // cost line below turns both off.
            LineConfig lineConfig = new LineConfig(true);

            List<AtypePtypeAtuo> lstPtypeStockAtuo = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Bill_BuyGoodsExchangeBill");

            // InOrOut 1 negates DiscountTotal and InOrOut 0 keeps it, so a row with DiscountTotal
            // 80 and InOrOut 1 gives -80. Any other InOrOut value matches no WHEN, and because the
            // CASE has no ELSE it yields NULL.
            LineDbConfig lineDbConfig = new LineDbConfig()
            {
                mainTableName = "Bill_BuyIndex",
                detailTableName = "Bill_BuyGoodsExchangeBill",
                SqlText = "case detail.InOrOut when 1 then -detail.DiscountTotal when 0 then detail.DiscountTotal END",
                NSqlText = "case detail.InOrOut when 1 then -detail.NDiscountTotal when 0 then detail.NDiscountTotal END"

            };

            QueryUtilis.ItemPtypeStockAtuoProcess(this, lineConfig, lstPtypeStockAtuo, lineDbConfig);
        }

        /// <summary>
        /// 3101 批次建议数
        /// </summary>
        protected override void ItemPtypeCostAutoProcess()
        {
            LineConfig lineConfig = new LineConfig(true);
            lineConfig.CheckPtype = false;//商品无关
            lineConfig.ValidQty = false;

            List<AtypePtypeAtuo> lstPtypeCostAtuo = AtypeUtilis.PtypeCostAuto(voucherInfo, "Bill_BuyGoodsExchangeBill");

            // The cost line uses the same signed expression as the stock line, so both take the
            // same amount and sign from each detail row.
            LineDbConfig lineDbConfig = new LineDbConfig()
            {
                mainTableName = "Bill_BuyIndex",
                detailTableName = "Bill_BuyGoodsExchangeBill",
                SqlText = "case detail.InOrOut when 1 then -detail.DiscountTotal when 0 then detail.DiscountTotal END",
                NSqlText = "case detail.InOrOut when 1 then -detail.NDiscountTotal when 0 then detail.NDiscountTotal END"
            };

            QueryUtilis.ItemPtypeCostAutoProcess(this, lineConfig, lstPtypeCostAtuo, lineDbConfig);
        }

        /// <summary>
        /// 22210101 建议数
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);

            // The tax line reads main.TaxMoney from the header and, unlike the return bill's tax
            // line, does not set Direction.
            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;

            LineDefaultAtype defaultLine = new LineDefaultAtype()
            {
                UserCode = "22210101",
                SqlText = "main.TaxMoney",
                NSqlText = "main.NTaxMoney"
            };

            QueryUtilis.ProcessForOneTable(this, relyConfig, defaultLine, "Bill_BuyIndex");

        }






    }
}
