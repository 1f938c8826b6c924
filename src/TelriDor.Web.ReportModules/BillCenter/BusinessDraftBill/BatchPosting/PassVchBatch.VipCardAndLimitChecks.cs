/*
 * Pre-posting checks for batch bill posting, each of which decides whether one bill must be
 * blocked. Every check returns true when the bill fails and puts a user-facing Chinese message
 * naming the bill code into the ref msg. It returns false when the bill passes. The
 * database-backed checks take the caller's IDbContext and run on its open transaction.
 * CheckBillLimit does no database work: it maps the bill type to an operator permission through
 * GetBillLimit, then asks LimitSetting whether that permission is granted. The class keeps no
 * fields; all state travels through parameters and msg.
 */
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// 单据批量过账的前置检查
    /// </summary>
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Checks the member card attached to a bill. The card must exist, must not be flagged
        /// deleted, and its EndDate must not be earlier than the bill date. Returns true with a
        /// message when the card fails. Returns false with msg emptied when there is no card or the
        /// card passes.
        /// </summary>
        private bool CheckVipCardNo(IDbContext dbContext, int vipcardid, string billdate, string billcode, ref string msg)
        {
            // A card id of zero or less means the bill carries no card, so control goes straight
            // to clearing msg and passing.
            if (vipcardid > 0)
            {
                // This prefix names the bill. It survives only when one of the failure texts below
                // is appended to it. On success it is overwritten with an empty string.
                msg = $"单据【{billcode}】中";
                var p = new SqlDbParameters();
                // A single query applies all three conditions at once. An empty result therefore
                // cannot tell which condition failed, so the failure text lists all three: card
                // number not found, card not in its normal enabled state, and bill date later than
                // the card's validity. The bill date is passed as a string and the comparison with
                // EndDate is left to the database.
                string sql = @"SELECT ID FROM Bas_VipCard WHERE ID=@vipcardid AND Deleted=0 AND EndDate>=@vipbilldate";
                p.Add("@vipcardid", vipcardid);
                p.Add("@vipbilldate", billdate);
                // The query runs on the caller's transaction, so it sees rows written earlier in
                // the same posting transaction.
                dynamic result = dbContext.QueryFirstOrDefault(sql, p, dbContext.Transaction);
                // Either a missing result or a zero Count is treated as "no valid card". A Count
                // above one is treated separately as an ambiguous card number.
                if (result == null || result.Count == 0)
                {
                    msg = $"{msg}输入的会员卡无效，原因如下：\n1)卡号不存在\n2)该会员卡不是正常的启用状态\n3)单据日期不能大于会员卡的有效期\n请确认后重试！";
                    return true;
                }
                else if (result.Count > 1)
                {
                    msg = $"{msg}输入的会员卡号不是唯一，请确认后重试！";
                    return true;
                }
            }
            // This line is reached both when no card is given and when the card is found exactly
            // once. It wipes the prefix set above so the caller receives an empty message on
            // success.
            msg = string.Empty;
            return false;
        }

        /// <summary>
        /// Checks whether posting the given bill type is allowed. Returns true with a message for
        /// an unmapped bill type or a missing permission. Otherwise returns false.
        /// </summary>
        private bool CheckBillLimit(Models.BillType billtype, string billcode, ref string msg)
        {
            // The 启用禁用 type has no case in GetBillLimit and would map to UnKnow. This early return
            // keeps it from being rejected as an invalid type. Unlike the other paths, msg is left
            // exactly as the caller passed it here.
            if (billtype == BillType.启用禁用)
            {
                return false;
            }
            else
            {
                msg = string.Empty;
                // UnKnow comes only from the default branch of GetBillLimit, so any bill type
                // without a case there is refused as invalid here.
                if (GetBillLimit(billtype) == OperatorLimit.UnKnow)
                {
                    msg = string.Format("单据【{0}】是无效的单据类型！", billcode);
                    return true;
                }
                // The mapped permission is handed to LimitSetting.CheckLimit. When that returns
                // false, the message names the bill type through ApplicationUtil.CheckBillInfo,
                // called with the numeric bill type value.
                if (!LimitSetting.CheckLimit(GetBillLimit(billtype)))
                {
                    msg = string.Format("单据【{0}】无法过账，您没有“{1}”的过账权限！", billcode, ApplicationUtil.CheckBillInfo((int)billtype, 2, 0));
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 获取单据对应的菜单权限
        /// </summary>
        private OperatorLimit GetBillLimit(Models.BillType billType)
        {
            // Each case maps one bill type to one permission. Several bill types can share a
            // permission, so granting that permission allows posting all of them. Adding a new
            // bill type needs a case here, or CheckBillLimit will reject it as invalid.
            switch (billType)
            {
                case Models.BillType.StockCheck_VCHTYPE:
                    return OperatorLimit.VchStok;
                case Models.BillType.BUY_VCHTYPE:
                    return OperatorLimit.ReceiveBill;
                case Models.BillType.质量反馈单:
                    return OperatorLimit.QualityFeedback;
                case Models.BillType.BUYBACK_VCHTYPE:
                    return OperatorLimit.PurchaseRefund;
                case Models.BillType.订货会确认单:
                    return OperatorLimit.ContractConfirm;
                case Models.BillType.入仓单_进货完成:
                    return OperatorLimit.InStorageForReceiveBill;
                case Models.BillType.采购费结算单:
                    return OperatorLimit.PurchaseFeeAccountBill;
                case Models.BillType.CHANGE_PRICE_VCHTYPE:
                    return OperatorLimit.AdjustPriceBill;
                case Models.BillType.叫货单:
                    return OperatorLimit.VchOrder;
                case Models.BillType.配货单:
                    return OperatorLimit.DistributeBill;
                case Models.BillType.现销单非税率:
                    return OperatorLimit.QuantitySale;
                case Models.BillType.批发单非税率:
                    return OperatorLimit.QuantityVch;
                case Models.BillType.批发出货单:
                    return OperatorLimit.WholeSaleOut;
                case Models.BillType.批发零售退货单:
                    return OperatorLimit.WholeSaleRefund;
                case Models.BillType.调价单_M:
                    return OperatorLimit.AdjustPriceManufacture;
                case Models.BillType.配货单_M:
                    return OperatorLimit.DistributeManufacture;
                case Models.BillType.负账单:
                    return OperatorLimit.NegativeAccount;
                case Models.BillType.InventoryProfitLossBill:
                    return OperatorLimit.ProfitLossBill;
                case Models.BillType.TransferOut:
                    return OperatorLimit.TransferBill;
                case Models.BillType.TransferIn:
                    return OperatorLimit.AllotInBill;
                case Models.BillType.调拨退货单_出货经理:
                    return OperatorLimit.TransferRefundOut;
                case Models.BillType.调拨退货单_进货店:
                    return OperatorLimit.TransferRefundIn;
                case Models.BillType.调拨费结算单:
                    return OperatorLimit.TransferFeeAccountBill;
                case Models.BillType.采购申请:
                    return OperatorLimit.PurchaseApplication;
                case Models.BillType.SALE_VCHTYPE:
                    return OperatorLimit.PosVch;
                case Models.BillType.RETAILSALE_VCHTYPE:
                    return OperatorLimit.RetailBill;
                case Models.BillType.RetailBackBill:
                    return OperatorLimit.RetailRefund;
                case Models.BillType.BORROW_VCHTYPE:
                    return OperatorLimit.BorrowingStockBill;
                case Models.BillType.BORROWBACK_VCHTYPE:
                    return OperatorLimit.ReturnBill;
                case Models.BillType.委托发货:
                    return OperatorLimit.CommissionStockOut;
                case Models.BillType.委托收货:
                    return OperatorLimit.CommissionStockIn;
                case Models.BillType.PACKET_VCHTYPE:
                    return OperatorLimit.AssemblyBill;
                case Models.BillType.拆卸单:
                    return OperatorLimit.DismantlingBill;
                case Models.BillType.耗用单:
                    return OperatorLimit.ConsumeBill;
                case Models.BillType.要货单:
                    return OperatorLimit.WarehouseGoodsBill;
                case Models.BillType.SALEORDER_VCHTYPE:
                    return OperatorLimit.SalesOrderBill;
                case Models.BillType.出仓单:
                    return OperatorLimit.OutStorageBill;
                case Models.BillType.配送中心零售单:
                    return OperatorLimit.CDCustomerBill;
                case Models.BillType.配送中心零售退货单:
                    return OperatorLimit.CDCustomerRefundBill;
                case Models.BillType.配送中心叫货单:
                    return OperatorLimit.CDVchStockBill;
                case Models.BillType.配送中心批发单:
                    return OperatorLimit.CDQuantityVch;
                case Models.BillType.配送中心批发退货单:
                    return OperatorLimit.CDVchStockReturnBill;
                case Models.BillType.配送中心批发出货单:
                    return OperatorLimit.CDWholesaleOut;
                case Models.BillType.配送中心批发零售退货单:
                    return OperatorLimit.CDWholesaleRetailBill;
                case Models.BillType.配送中心出货单:
                    return OperatorLimit.CDVchStockOutBill;
                case Models.BillType.销售开单:
                    return OperatorLimit.QuantityBill;
                case Models.BillType.组装单_M:
                    return OperatorLimit.Assembly;
                case Models.BillType.拆卸单_M:
                    return OperatorLimit.Disassembly;
                case Models.BillType.库存调整单:
                    return OperatorLimit.InventoryAdjustmentBill;
                case Models.BillType.新进货单:
                    return OperatorLimit.NewReceiveBill;
                case Models.BillType.新采购退货单:
                    return OperatorLimit.NewPurchaseRefund;
                case Models.BillType.会员卡消费:
                    return OperatorLimit.VchPayCard;
                case Models.BillType.新批发退货单:
                    return OperatorLimit.NewWholeSaleRefund;
                case Models.BillType.新批发零售退货单:
                    return OperatorLimit.NewWholeSaleRetailRefund;
                case Models.BillType.会员发卡:
                    return OperatorLimit.RetailCardSendBill;
                case Models.BillType.新零售单:
                    return OperatorLimit.NewRetailBill;
                case Models.BillType.新零售退货单:
                    return OperatorLimit.NewRetailRefund;
                case Models.BillType.QP_VIP_CZMONEY_VCHTYPE:
                    return OperatorLimit.VipCardReChargeBill;
                case Models.BillType.新批发出货单:
                    return OperatorLimit.VchNewWholeSaleOut;
                case Models.BillType.新批发单不含税:
                    return OperatorLimit.NewVchWholeSaleWithOutTax;
                case Models.BillType.出仓自动生成采购订单:
                    return OperatorLimit.PS190;
                case Models.BillType.出仓生成新配货单:
                    return OperatorLimit.PS210;
                case Models.BillType.出仓生成新调拨单:
                    return OperatorLimit.PS211;
                case Models.BillType.采购计划单:
                    return OperatorLimit.PurchasePlanBill;
                case Models.BillType.总部配送调拨单:
                    return OperatorLimit.TransferBill_C;
                // The three WMS order types return permissions that are also returned above for
                // 批发零售退货单, 调价单_M and 配货单_M respectively. Posting them is therefore governed by
                // those same permissions.
                case Models.BillType.WMS采购订单:
                    return OperatorLimit.WholeSaleRefund;
                case Models.BillType.WMS送货订单:
                    return OperatorLimit.AdjustPriceManufacture;
                case Models.BillType.WMS销售订单:
                    return OperatorLimit.DistributeManufacture;
                case Models.BillType.生产领料单:
                    return OperatorLimit.MaterialRequisitionBill;
                case Models.BillType.生产退料单:
                    return OperatorLimit.MaterialReturnBill;
                case Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE:
                    return OperatorLimit.ProductionInStockBill;
                case Models.BillType.门店调拨出货单:
                    return OperatorLimit.StoreTransferOut;
                case Models.BillType.门店调拨进货单:
                    return OperatorLimit.StoreTransferIn;
                case Models.BillType.门店零售单:
                    return OperatorLimit.StoreRetailBill;
                case Models.BillType.门店零售退货单:
                    return OperatorLimit.StoreRetailRefund;
                case Models.BillType.门店出仓单:
                    return OperatorLimit.StoreOutStorageBill;
                case Models.BillType.门店入仓单:
                    return OperatorLimit.StoreInStorageBill;
                case Models.BillType.WholesaleOrder:
                    return OperatorLimit.WholeSaleOrder;
                case Models.BillType.批发退货订单:
                    return OperatorLimit.WholeSaleRefundOrder;
                case Models.BillType.BUYORDER_VCHTYPE:
                    return OperatorLimit.PurchaseOrderBill;
                case Models.BillType.采购退货订单:
                    return OperatorLimit.PurchaseRefundOrder;
                case Models.BillType.配送中心调拨单:
                    return OperatorLimit.CDTransferBill;
                case Models.BillType.WholeSaleProp:
                    return OperatorLimit.QuantityVchBill;
                case Models.BillType.批发退货单:
                    return OperatorLimit.WholeSaleReturnBill;
                case Models.BillType.COMMISSION_SALE_SEND_VCHTYPE:
                    return OperatorLimit.ConsignmentOut;
                case Models.BillType.COMMISSION_SALE_BACK_VCHTYPE:
                    return OperatorLimit.ConsignmentRefund;
                case Models.BillType.COMMISSION_SALE_GATHERING_VCHTYPE:
                    return OperatorLimit.ConsignmentSettlement;
                case Models.BillType.GATHERING_VCHTYPE:
                    return OperatorLimit.ReceiptBill;
                case Models.BillType.SELFMADE_MATERIALBILL_VCHTYPE:
                    return OperatorLimit.ProcessIssue;
                case Models.BillType.加工收货单:
                    return OperatorLimit.ProcessReceive;
                case Models.BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE:
                    return OperatorLimit.ProcessReturn;
                case Models.BillType.加工结算单:
                    return OperatorLimit.ProcessSettlement;
                case Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE:
                    return OperatorLimit.OutsourceBill;
                case Models.BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE:
                    return OperatorLimit.OutsourceIssue;
                case Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                    return OperatorLimit.OutsourceReceive;
                case Models.BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE:
                    return OperatorLimit.OutsourceReturn;
                case Models.BillType.SUBCONTRACT_BACKBILL_VCHTYPE:
                    return OperatorLimit.OutsourceRefund;
                case Models.BillType.外发结算单:
                    return OperatorLimit.OutsourceSettlement;
                case Models.BillType.加工调整单:
                    return OperatorLimit.ProcessAdjust;
                case Models.BillType.SELFMADE_LOSS_VCHTYPE:
                    return OperatorLimit.ProcessLoss;
                case Models.BillType.外发调整单:
                    return OperatorLimit.OutsourceAdjust;
                case Models.BillType.SUBCONTRACT_LOSS_VCHTYPE:
                    return OperatorLimit.OutsourceLoss;

                // Every bill type not listed falls here. CheckBillLimit turns this value into an
                // "invalid bill type" failure.
                default:
                    return OperatorLimit.UnKnow;
            }
        }
        /// <summary>
        /// Asks the stored procedure GP_DetailBasisQtyCheck for detail lines of this bill whose
        /// base unit differs from the product's configured base unit. Returns true when any row
        /// comes back. The bill is identified by its billtype and billnumberid values.
        /// </summary>
        private bool CheckBasisQty(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BillType", bill.GetValue<int>("billtype"));
            p.Add("@BillnumberID", bill.GetValue<int>("billnumberid"));

            // The procedure runs on the caller's transaction. Each returned row stands for one
            // mismatching product and must carry a fullname column, which is used in the message.
            var result = dbContext.Select("GP_DetailBasisQtyCheck", p, dbContext.Transaction, commandType: CommandType.StoredProcedure);
            if (result != null && result.Any())
            {
                // The names are joined with "],[" inside an outer pair of brackets. For example,
                // rows named A and B produce "[A],[B]".
                msg = $"单据编号【{bill.GetValue<string>("billcode")}】中的商品：[{string.Join("],[", result.Select(a => a["fullname"]))}]的基础单位与商品配置基础单位不一致，请重新编辑单据！";
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查费用单位是否是供货商，费用结算只允许供货商才可以做
        /// </summary>
        private bool CheckValetAdvancesBID(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            // Requires the fee unit of a fee-settlement bill to be a supplier. It reads the
            // IsClient flag of that unit and blocks the bill unless a row is found whose flag is
            // not 1.
            msg = string.Empty;
            // The inner joins mean a row is returned only when the fee-account record, its
            // matching sale index entry, and the fee unit in Bas_BType all exist. A gap in any of
            // them reads as "not found".
            string cmdText = @"SELECT b.FullName,b.IsClient from Bill_FeeAccount fa 
                            INNER JOIN Bill_SaleIndex si on fa.BillNumberID=si.BillNumberId and fa.BillType=si.BillType
                            INNER JOIN Bas_BType b on fa.FeeBID=b.BID
                            where fa.BillNumberID=@billnumberid and fa.BillType=@billtype";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billnumberid", bill.GetValue<int>("billnumberid"));
            p.Add("@billtype", bill.GetValue<int>("billtype"));
            // Only the first matching row is examined. If the bill has several fee-account rows,
            // only one of them decides the result.
            var result = dbContext.SelectFirstRow(cmdText, p, dbContext.Transaction, commandType: CommandType.Text);
            // A missing row fails the check. A missing isclient value defaults to 1, so it counts
            // as a client and also fails. Any other value passes.
            if (result == null
                || result !=null && result.GetValue<int>("isclient", 1)==1)
            {
                // When no row was found, the null-conditional leaves the name empty, so the
                // message shows an empty pair of brackets where the unit name would be.
                msg = $"单据【{bill.GetValue<string>("billcode")}】的费用结算单位【{result?.GetValue<string>("fullname", "")}】不存在或不是供货商！";
                return true;
            }
            return false;
        }
    }
}
