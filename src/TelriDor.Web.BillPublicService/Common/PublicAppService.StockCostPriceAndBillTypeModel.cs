/*
 * Looks up a product's virtual stock quantity, its stock cost price and a price from price rules,
 * each with one database call, and maps a bill type to one of three category strings. The virtual
 * stock lookup runs on a context the caller passes in and writes its result into the given DTO
 * rather than returning it. The two public lookups each open their own connection and dispose it
 * before returning. The bill-type mapping is a pure switch with no shared state.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 单据公用方法
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取虚拟库存
        /// </summary>
        void GetVirtrualStockQty(IDbContext db, PtypeStockDto ptype)
        {
            // If the user setting for virtual stock is off, the quantity is set to zero and the
            // stored procedure is never called.
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
            // The procedure gets the product, warehouse and batch fields from the DTO (cost price,
            // goods number, produce and valid dates, item and cargo), plus the session operator
            // and the configured costing setting.
            var p = new SqlDbParameters();
            p.Add("@PID", ptype.PID);
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@Kid", ptype.KID);
            p.Add("@costing", UserConfigSetting.Costing);
            p.Add("@costprice", ptype.GoodsCostPrice);
            p.Add("@goodsnumber", ptype.GoodsNumber);
            p.Add("@producedate", ptype.ProduceDate);
            p.Add("@validdate", ptype.ValidDate);
            p.Add("@itemid", ptype.ItemID);
            p.Add("@cargoid", ptype.CargoID);
            // Only the first row is used, and its VirtualQty column is read through dynamic and
            // converted to decimal.
            var virtualR = db.Query("Gp_GetVirtualStockByConfig", p, commandType: CommandType.StoredProcedure).FirstOrDefault();
            if (virtualR != null)
            {
                ptype.VirtualStockQTY = Convert.ToDecimal((dynamic)virtualR.VirtualQty);
            }
            else
            {
                // With no row, the result is zero, the same as when virtual stock is disabled.
                ptype.VirtualStockQTY = 0;
            }
        }
        /// <summary>
        /// 返回商品资料库存核算价
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="PriceDot">保留小数位数</param>
        public decimal GetStockCostPrice(int pid, int kid, int PriceDot)
        {
            // The using block disposes the connection on both the sentinel return and the normal
            // return.
            using (var db = _dbConnectionFacotry.Create())
            {
                // The scalar function is called through a SELECT, and its result is aliased as
                // price so it can be read from the first row.
                var stockCostPrice = db.Query("SELECT dbo.F_GetStockCostPrice(@pid,@kid,@PriceDot) AS price", new { pid = pid, kid = kid, PriceDot = PriceDot }).FirstOrDefault();
                // Returns -1 both when no row comes back and when the price is null, so callers
                // cannot tell these cases apart. A real price of 0 comes back as 0.
                if (stockCostPrice == null || stockCostPrice.price == null)
                {
                    return -1;
                }
                return Convert.ToDecimal(stockCostPrice.price);
            }
        }


        /// <summary>
        /// Passes thirteen named values from the hash object to the price-rule procedure and
        /// returns the first result row as an IHashObject, or null when the procedure returns no
        /// rows.
        /// </summary>
        public IHashObject GetRowPriceFormPriceRule(IHashObject obj)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // Each value is read by its lowercase key and passed as is, so the keys in the
                // incoming object must match these names.
                p.Add("@pid", obj["pid"]);
                p.Add("@iscombined", obj["iscombined"]);
                p.Add("@freeid", obj["freeid"]);
                p.Add("@unitrate", obj["unitrate"]);
                p.Add("@unitid", obj["unitid"]);
                p.Add("@sid", obj["sid"]);
                p.Add("@cid", obj["cid"]);
                p.Add("@kid", obj["kid"]);
                p.Add("@eid", obj["eid"]);
                p.Add("@vipcardtypeid", obj["vipcardtypeid"]);
                p.Add("@dealbid", obj["dealbid"]);
                p.Add("@bid", obj["bid"]);
                p.Add("@billtype", obj["billtype"]);
                var rowPrice = db.Query("Web_GetPriceByPriceRuleID", p, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (rowPrice != null)
                {
                    // The row is cast directly to IHashObject, not copied into a new object.
                    return (IHashObject)rowPrice;
                }
                return null;
            }
        }
        /// <summary>
        /// 匹配单据类型
        /// </summary>
        private string CheckBillTypeModel(BillType billType)
        {
            // Groups bill types into "buy", "sale" or "stock". For example, SalesReturn and
            // SalesPriceAdjust both give "sale", and PurchaseAccept gives "stock", not "buy".
            switch (billType)
            {
                case BillType.OrdinaryBuy:  //普通采购
                case BillType.ServiceBuy:  //服务采购
                case BillType.BeaverageBuy:  //早餐采购
                case BillType.ConsignmentBuy: //代销采购
                case BillType.NeatlyConsignmentBuy://清货代销采购
                case BillType.PurchaseReplacement: //叫货代销采购
                case BillType.RetailPurchaseReplacement: //零售厅叫货代销采购
                case BillType.BrandBuy: //品牌采购
                case BillType.BrandCsBuy: //品牌商订单采购
                case BillType.OverseasBuyBill: //国际采购
                case BillType.ItemOverseasBuyBill: //国际项目采购
                case BillType.OverseasOnwayBuyBill: //在途采购
                case BillType.FinanceClearBuy://财务清货采购
                case BillType.ProjectConsignmentBuy: //项目代销采购
                case BillType.PurchasePriceAdjust://采购调价
                case BillType.BrandItemConsignmentBuy://品牌厅项目代销
                    return "buy";
                case BillType.SalesReturn: //销售退货
                case BillType.OrdinarySale: //普通销售
                case BillType.ServingSale: //服务销售
                case BillType.RetailSale: //零售
                case BillType.BeaverageSale: //早餐销售
                case BillType.ConsignmentSale: //普通代销
                case BillType.WholesaleConsignmentSale://批发代销
                case BillType.NeatlyConsignmentSale://清货代销销售
                case BillType.SalesIssue: //销售直发代销单
                case BillType.PschingMall: //配送商城
                case BillType.BrandIssue: //品牌商订单
                case BillType.OverseasSale://国际销售
                case BillType.OverseasCn://海外CN直发
                case BillType.OverseasOnwayBill://在途销售单
                case BillType.OverseasLady://海外领队
                case BillType.FinanceClearSale://财务清货销售
                case BillType.ProjectConsignmentSale://项目代销销售
                case BillType.SalesPriceAdjust://销售调价
                case BillType.CashPointRedeemItem: //机台兑礼品单
                case BillType.BrandItemConsignmentSale://品牌厅项目代销
                    return "sale";
                case BillType.PurchaseAccept: //采购验收单
                case BillType.InventoryApprove: //库存审批
                case BillType.ConsignmentBuyRequest: //代销采购申请
                case BillType.BrandPurchaseAccept: //品牌商采购验收
                case BillType.BrandPriceAdjust://品牌价格调整
                case BillType.BrandPurchasePlan://品牌采购计划
                case BillType.BrandPreBuyBill://品牌商兑货单
                case BillType.RETAILSALE_VCHTYPE://零售计划单
                case BillType.BrandPreBuyBillItem://品牌商兑货单项目
                case BillType.OverseasPurchaseAccept://国际验收
                case BillType.OrderShipment://结单确认
                case BillType.PschingBill://配送采购
                case BillType.BrandPriceAdjustItem://品牌厅项目调价
                    return "stock";
                // Any bill type not listed here gives an empty string rather than an exception, so
                // callers must handle that value themselves.
                default:
                    return string.Empty;
            }
        }

    }
}
