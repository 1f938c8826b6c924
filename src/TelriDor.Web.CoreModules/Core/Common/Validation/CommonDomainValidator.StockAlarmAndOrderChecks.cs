/*
 * Checks bill lines against stock-alarm limits, checks order-linked quantities against configured
 * control rules, rejects pulls from halted orders, and passes daily-closing checks on to
 * Validator. The stock-alarm method reads alarm limits and summed stock from the database for each
 * non-service product, then keeps only the lines whose projected stock crosses a limit. The order
 * helpers are separate: one reads an order line's open quantity, one compares a requested quantity
 * with it, and one runs a stored procedure whose flags decide whether to throw
 * BillHandleResultException. All database calls share IDbContext.Transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        /// 库存报警
        /// </summary>
        /// <param name="ModifyAuditBill">反审核还是修改审核</param>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="details"></param>
        /// <param name="inout"></param>
        /// <returns></returns>
        public List<StockAlarmEntity> GetStockAlarmExList(int ModifyAuditBill, long billnumberid, BillType billtype, List<StockAlarmEntity> details, int inout)
        {
            List<StockAlarmEntity> _retdata = new List<StockAlarmEntity>();
            var StockList = new List<StockAlarmEntity>(); //审核单需要审核的数据集
            var beforeList = new List<StockAlarmEntity>();
            StringBuilder _sql = new StringBuilder();

            string tempInOrOut = string.Empty;
            // Only when ModifyAuditBill is 1 is this query built: it totals QTY for each PId and
            // KID pair from the table that matches the bill type. The two exchange-bill tables
            // also filter on InOrOut.
            if (ModifyAuditBill == 1)
            {
                _sql.Append("SELECT PId,KID,SUM(QTY) AS QTY FROM ");
                switch (billtype)
                {
                    case BillType.SALE_VCHTYPE:
                        _sql.Append(" dbo.Bill_SaleBill ");
                        break;
                    case BillType.BUY_VCHTYPE:
                        _sql.Append(" dbo.Bill_BuyBill ");
                        break;
                    case BillType.BUYBACK_VCHTYPE:
                        _sql.Append(" dbo.Bill_BuyBackBill ");
                        break;
                    case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                        _sql.Append(" dbo.Bill_BuyGoodsExchangeBill ");
                        tempInOrOut = " AND InOrOut=@InOrOut";
                        break;
                    case BillType.RetailBackBill:
                        _sql.Append(" dbo.Bill_RetailBackBill ");
                        break;
                    case BillType.SALEBACK_VCHTYPE:
                        _sql.Append(" dbo.Bill_SaleBackBill ");
                        break;
                    case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                        _sql.Append(" dbo.Bill_SaleGoodsExchangeBill ");
                        tempInOrOut = " AND InOrOut=@InOrOut";
                        break;
                }
                _sql.Append(" WHERE BillNumberId=@BillNumberId");
                if (!string.IsNullOrEmpty(tempInOrOut))
                {
                    _sql.Append(tempInOrOut);
                }
                _sql.Append(" GROUP BY PId,KID");


                // The InOrOut argument is sent for every bill type but only the two exchange-bill
                // queries reference it; inout 0 maps to "0" and anything else to "1".
                StockList = IDbContext.Query<StockAlarmEntity>(_sql.ToString(), new { BillNumberId = billnumberid, InOrOut = inout == 0 ? "0" : "1" }, transaction: IDbContext.Transaction, buffered: true).AsList();
            }

            // These are declared outside the loop and reset for each item that has an alarm row,
            // so one product's values do not carry over to the next.
            decimal upLimitQty = 0;
            decimal downLimitQty = 0;
            decimal stockQty = 0;
            decimal addqty = 0;
            decimal limitqty = 0;
            int pid;
            int kid;
            dynamic dbresult;
            foreach (StockAlarmEntity item in details)
            {
                pid = Convert.ToInt32(item.PID); //能触发此方法的明细，当前审核商品一定是属于当前企业，因此PId,KID必定有值
                kid = Convert.ToInt32(item.KID);
                // Products for which IsServicePType returns true are skipped and never appear in
                // the result.
                if (IsServicePType(pid))
                {
                    continue;
                }
                _sql.Clear();
                // Matches a row for this exact KID or a row with KID 1. With no ORDER BY, TOP 1
                // does not say which of the two wins.
                _sql.Append("SELECT TOP 1 ISNULL(upLimitQty,0) AS upLimitQty, ISNULL(downLimitQty,0) AS downLimitQty FROM bas_StockAlarm WHERE PID=@pid And (KID=@kid or KID=1)");
                dbresult = IDbContext.QueryFirstOrDefault(_sql.ToString(), new { pid, kid }, transaction: IDbContext.Transaction);

                // Products with no alarm row are not added at all. A product with a row is always
                // added, even when the check below is skipped.
                if (dbresult != null)
                {
                    upLimitQty = (decimal)dbresult.upLimitQty;
                    downLimitQty = (decimal)dbresult.downLimitQty;
                    limitqty = 0;
                    stockQty = 0;
                    addqty = 0;

                    // Inbound lines (inout 0) need an upper limit and outbound lines (inout 1)
                    // need a lower limit. Otherwise limitqty stays 0 and the later filter drops
                    // the entry.
                    if (upLimitQty != 0 && inout == 0
                        || downLimitQty != 0 && inout == 1
                        )
                    {
                        //审核数据到库存库查询库存数据
                        _sql.Clear();
                        // Stock is summed over both the given KID and KID 1 rows. ISNULL makes a
                        // product with no stock rows read as 0.
                        _sql.Append("SELECT ISNULL(SUM(Qty),0) AS stockQty FROM main_GoodsStocks Where PID=@pid AND  (KID=@kid or KID=1)");
                        dbresult = IDbContext.QueryFirstOrDefault(_sql.ToString(), new { pid, kid }, transaction: IDbContext.Transaction);
                        stockQty = (decimal)dbresult.stockQty;

                        // Outbound lines take their quantity off stock. For example, stock 12
                        // minus quantity 5 gives 7, which is checked against the lower limit.
                        if (inout == 1)//销售类
                        {
                            limitqty = downLimitQty;
                            addqty = stockQty - item.Qty;
                        }
                        else
                        {
                            limitqty = upLimitQty;
                            addqty = stockQty + item.Qty;//累计
                        }
                    }
                    beforeList.Add(new StockAlarmEntity()
                    {
                        PID = item.PID,
                        KID = item.KID,
                        Qty = item.Qty,
                        RowIndex = item.RowIndex,
                        FullName = item.FullName,
                        UserCode = item.UserCode,
                        LimitQty = limitqty,
                        StockQty = stockQty,
                        InOrOut = inout,
                        AddUpQty = addqty
                    });
                }
            }
            if (inout == 1)
            {
                // Outbound alarm: with lower limit 10, stock 12 and quantity 5, 12 - 5 = 7 < 10,
                // so the line is returned. Entries with LimitQty 0 never match.
                _retdata = beforeList.Where(item => item.LimitQty != 0 && (item.StockQty - item.Qty) < item.LimitQty).ToList();
            }
            else
            {
                // Inbound alarm: with upper limit 100, stock 90 and quantity 20, 90 + 20 = 110 >
                // 100, so the line is returned.
                _retdata = beforeList.Where(item => item.LimitQty != 0 && (item.StockQty + item.Qty) > item.LimitQty).ToList();
            }
            // Callers get null instead of an empty list when no line triggers an alarm, so they
            // must check for null.
            return (_retdata == null || _retdata.Count == 0) ? null : _retdata;
        }

        /// <summary>
        /// 转化订单该单据的子单据可调范围中 未完成数量（只用于订单类子单据，与订单类型保持一致）
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="orderBillId"></param>
        /// <returns></returns>
        public decimal GetUncompletedQty(TelriDor.Web.Models.BillType billtype, int orderBillId)
        {
            // The open quantity is Qty - ReachQty + BackQty. For example, 10 - 6 + 2 = 6. ISNULL
            // wraps the whole expression, so a NULL in any column yields 0. Combination sale bills
            // read Bill_Combin_OrderBill and all other types read Bill_OrderBill.
            var _sql = string.Format(" SELECT ISNULL(Qty-ReachQty+BackQty,0) AS Qty FROM {0} WHERE ID=@id ", billtype == BillType.COMBINATION_SALEBILL_VCHTYPE ? "Bill_Combin_OrderBill" : "Bill_OrderBill");
            var result = IDbContext.QueryFirstOrDefault(_sql, new { id = orderBillId }, transaction: IDbContext.Transaction);

            // A missing order row also returns 0.
            return result == null ? 0 : Convert.ToDecimal(result.Qty);
        }

        /// <summary>
        /// 反调检测单据 且控制检测单据在可调范围内时允许调用
        /// billType:当为汇总单据是：Bill_Combin_OrderBill其它是Bill_OrderBill
        /// </summary>
        public bool ControlQtyCondition(BillType billtype, decimal qty, decimal unqty, out string flag)
        {
            bool withinControl = false;
            // SEND, SALE and COMBINATION_SALEBILL types follow the sale-quantity setting. Every
            // other type follows the buy-quantity setting.
            var controltype = (int)(billtype == BillType.SEND_VCHTYPE || billtype == BillType.SALE_VCHTYPE || billtype == BillType.COMBINATION_SALEBILL_VCHTYPE ? UserConfigSetting.ControlSaleQty : UserConfigSetting.ControlBuyQty);
            flag = "";
            switch (controltype)
            {
                // Setting 0 needs an exact match, setting 1 needs qty <= unqty and setting 2 needs
                // qty >= unqty. For example, setting 1 with qty 5 and unqty 8 returns true. flag
                // holds the comparison word used to describe a failure. Any other setting returns
                // false with an empty flag.
                case 0:
                    withinControl = qty == unqty;
                    flag = "不等于";
                    break;
                case 1:
                    withinControl = qty < unqty || qty == unqty;
                    flag = "大于";
                    break;
                case 2:
                    withinControl = qty > unqty || qty == unqty;
                    flag = "小于";
                    break;
                default:
                    break;
            }
            return withinControl;
        }

        /// <summary>
        /// 检测订单类单据中加工方法中的子单据是否可调（订单单据否中止和订单单据明细中止）
        /// </summary>
        /// <param name="billType">订单类单据Type</param>
        ///<param name="orderDetails">订单类单据明细数据</param>
        /// <returns></returns>
        public void CheckOrderBillIsStop(int billType, DataTable orderDetails)
        {
            string msg = string.Empty;
            string rowIndex = string.Empty;
            string orderids = string.Empty;

            if (orderDetails != null && orderDetails.Rows.Count > 0)
            {
                foreach (DataRow row in orderDetails.Rows)
                {
                    // The orderid of every row is joined with a trailing comma. For example, rows
                    // 3 and 7 give "3,7,", which is trimmed to "3,7" below.
                    orderids += row["orderid"].ToString() + ",";
                }
            }
            if (!string.IsNullOrEmpty(orderids) && orderids.Length > 0)
            {
                orderids = orderids.Substring(0, orderids.Length - 1);
            }
            // The procedure is called even when there are no details, in which case @orderids is
            // an empty string.
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@BillType", billType);
            sqlParams.Add("@orderids", orderids);

            var resultDataTable =
                IDbContext.QueryDataTable("Web_CheckAllOrderBillIsStop", sqlParams, IDbContext.Transaction,
                    null,
                    System.Data.CommandType.StoredProcedure);

            //检查缓存订单中是否有某试算单据被中止
            foreach (DataRow row in resultDataTable.Rows)
            {
                //订单被中止
                if (Convert.ToInt32(row["flag"]) == 2)
                {
                    msg = "调用的单据已被中止，禁止调用";
                    BillHandleResultException.ThrowError(msg);
                }

                //订单的明细行被中止
                if (Convert.ToInt32(row["flag"]) == 1)
                {
                    // Halted detail rows gather into one string. For example, rows 2 and 5 give
                    // "【2】【5】", and a single exception lists them all after the loop.
                    rowIndex += "【" + row["rowindex"].ToString() + "】";
                }
            }
            if (rowIndex != "")
            {
                msg = "行数为";
                msg = msg + rowIndex;
                msg = msg + "的明细已被中止，禁止调用！";
            }
            if (!string.IsNullOrEmpty(msg))
            {
                BillHandleResultException.ThrowError(msg);
            }
        }

        /// <summary>
        /// The service is looked up from IocInstance on each access. Whether the same instance
        /// comes back depends on how the container registers it.
        /// </summary>
        private IDogsAppService dogApp
        {
            get { return IocInstance.Resolve<IDogsAppService>(); }
        }
        
        #region 公共方法

        /// <summary>
        /// 序时簿-new新增单据检查日结帐
        /// </summary>
        /// <param name="billdate"></param>
        /// <param name="billtype"></param>
        /// <param name="sid"></param>
        /// <param name="isini"></param>
        /// <param name="importtype"></param>
        public void BeforeSaveIndexValidate(string billdate, BillType billtype, int sid, bool isini = false, int importtype = -999)
        {
            // All arguments go to Validator's method of the same name unchanged. importtype
            // defaults to -999 when the caller leaves it out.
            Validator.BeforeSaveIndexValidate(billdate, billtype, sid, isini, importtype);
        }

        /// <summary>
        /// 修改单据检查日结帐
        /// </summary>
        /// <param name="billdate"></param>
        /// <param name="billtype"></param>
        /// <param name="sid"></param>
        /// <param name="isini"></param>
        /// <param name="importtype"></param>
        /// <param name="billnumberid">billnumberid=-1时表示不在修改中</param>
        public void BeforeModifySaveIndexValidate(string billdate, BillType billtype, int sid, bool isini, int importtype, long billnumberid)
        {
            // Same pattern as above, with billnumberid added; the documented value -1 means the
            // bill is not being modified.
            Validator.BeforeModifySaveIndexValidate(billdate, billtype, sid, isini, importtype, billnumberid);
        }



        #endregion
    }
}
