/*
 * Builds the voucher lines for a purchase return bill. TemplateRowSort subscribes six line
 * builders to TemplateOrder. Each builder fills its own LineConfig, names a source table or
 * account list, and passes them with this instance to a QueryUtilis or AtypeUtilis helper. Header
 * amounts come from Bill_BuyIndex under the alias main, and goods amounts come from
 * Bill_BuyBackBill rows under the alias detail. The stock, cost and tax lines set Direction; the
 * account-list, discount and payable lines do not.
 */
using System.Collections.Generic;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;




namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Buy
{
    /// <summary>
    /// 购货退货单
    /// 商品 1403 制 3101
    /// 优化金额 6603 制 往来单位
    /// </summary>
    public class BuyBackBill : BaseBill
    {
        /// <summary>
        /// 布局于模板
        /// </summary>
        protected override void TemplateRowSort()
        {
            // Builders are appended to the delegate in this order, and a multicast delegate runs
            // its handlers in subscription order, so reordering these lines changes the order in
            // which voucher lines are produced.
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess2;
            TemplateOrder += ItemIndexBtypeProcess;
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemPtypeCostAutoProcess;
            TemplateOrder += ItemManuaSelectionProcess1; //22210101预留
        }



        /// <summary>
        /// 借方科目明细 BillDetail.AID OID 借方科目
        /// </summary>
        protected override void ItemDetailAccountProcess()
        {
            // Each builder creates a new LineConfig, so flags changed in one builder never affect
            // the others.
            LineConfig relyConfig = new LineConfig(true);

            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;

            // The account list is derived from voucherInfo and handed on unchanged with the header
            // table name; no amount expression is given here.
            List<LineConfig> lstAccount = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this,
                relyConfig,
                lstAccount,
                "Bill_BuyIndex"
                );
        }
        /// <summary>
        /// 优惠金额 预留口
        /// </summary>
        protected override void ItemManuaSelectionProcess2()
        {
            //外键取值
            LineConfig relyConfig = new LineConfig(true);

            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;

            // SqlText reads the plain column and NSqlText reads the matching N-prefixed column of
            // the same header row, keeping both amounts paired under user code 6603.
            LineDefaultAtype defaultLine = new LineDefaultAtype()
            {
                UserCode = "6603",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, relyConfig, defaultLine, "Bill_BuyIndex");
        }

        /// <summary>
        /// 往来账付款方
        /// </summary>
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig relyConfig = new LineConfig(true);

            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;

            // The payable amount nets the discount and TotalInMoney out of the bill total, so
            // TotalMoney 1000, PreferenceMoney 50 and TotalInMoney 200 give 750.
            LineDefaultAtype defaultLine = new LineDefaultAtype()
            {
                UserCode = "220201",
                SqlText = "main.TotalMoney- main.PreferenceMoney-main.TotalInMoney",
                NSqlText = "main.NTotalMoney- main.NPreferenceMoney-main.NTotalInMoney "
            };

            QueryUtilis.ProcessForOneTable(this, relyConfig, defaultLine, "Bill_BuyIndex");
        }
        /// <summary>
        /// 1403 库存发生数
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            // This is the only builder here that leaves CheckPtype and ValidQty at whatever
            // LineConfig(true) sets, so any goods and quantity checks from the constructor stay on
            // for this line.
            LineConfig lineConfig = new LineConfig(true);
            lineConfig.Direction = true;

            List<AtypePtypeAtuo> lstPtypeStockAtuo = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Bill_BuyBackBill");

            // The stock and cost builders read the same detail.DiscountTotal from return rows
            // joined to the header table, so both lines come from one detail amount.
            LineDbConfig lineDbConfig = new LineDbConfig()
            {
                mainTableName = "Bill_BuyIndex",
                detailTableName = "Bill_BuyBackBill",
                SqlText = "detail.DiscountTotal",
                NSqlText = "detail.NDiscountTotal"
            };

            QueryUtilis.ItemPtypeStockAtuoProcess(this, lineConfig, lstPtypeStockAtuo, lineDbConfig);

        }
        /// <summary>
        /// 3101 批次发生数
        /// </summary>
        protected override void ItemPtypeCostAutoProcess()
        {
            LineConfig lineConfig = new LineConfig(true);

            lineConfig.CheckPtype = false;//商品无关
            lineConfig.ValidQty = false;
            lineConfig.Direction = true;

            List<AtypePtypeAtuo> lstPtypeCostAtuo = AtypeUtilis.PtypeCostAuto(voucherInfo, "Bill_BuyBackBill");

            LineDbConfig lineDbConfig = new LineDbConfig()
            {
                mainTableName = "Bill_BuyIndex",
                detailTableName = "Bill_BuyBackBill",
                SqlText = "detail.DiscountTotal",
                NSqlText = "detail.NDiscountTotal"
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

            relyConfig.CheckPtype = false;//商品无关
            relyConfig.ValidQty = false;
            relyConfig.Direction = true;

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
