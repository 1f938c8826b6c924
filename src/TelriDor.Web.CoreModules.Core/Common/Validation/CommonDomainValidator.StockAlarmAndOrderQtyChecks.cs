/*
 * Checks bill details against stock alarm limits, open order quantities and stopped orders, as
 * part of the common domain validator. GetStockAlarmExList reads each product's alarm limits and
 * current stock through DbContext inside the caller's transaction. When an audited bill is being
 * modified, it first backs out the quantities that bill already posted. GetUncompletedQty reads
 * what is still open on an order, and ControlQtyCondition compares a requested quantity with such
 * a remainder under a user setting. CheckOrderBillIsStop asks a stored procedure which referenced
 * orders are stopped and throws a bill handling error naming them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    public partial class CommonDomainValidator
    {
        /// <summary>
        ///     商品库存预警超出
        /// </summary>
        /// <param name="details"></param>
        /// <param name="inout">判断是负向还是正向 0-负向 1-正向</param>
        public List<StockAlarmEntity> GetStockAlarmExList(int ModifyAuditBill, long billnumberid, BillType billtype, List<StockAlarmEntity> details, int inout)
        {
            var list         = new List<StockAlarmEntity>();
            var resultentity = new List<StockAlarmEntity>();
            var xlist        = new List<StockAlarmEntity>();
            var sb           = new StringBuilder();
            var strqs        = string.Empty;

            //已审核列表 
            if (ModifyAuditBill == 1)
            {
                // For a modified audited bill, sums the quantities the bill has already posted
                // from the table that belongs to its bill type, grouped by PId and KID.
                sb.Append(@"SELECT PId,KID,SUM(QTY) AS QTY FROM ");
                switch (billtype)
                {
                    case BillType.BSaleBill:
                        sb.Append(@" dbo.Bill_SaleBill ");
                        break;
                    case BillType.BAppraisalBill:
                        sb.Append(@" dbo.Bill_AppraisalBill ");
                        break;
                    case BillType.BAppraisalBackBill:
                        sb.Append(@" dbo.Bill_AppraisalBackBill ");
                        break;
                    case BillType.BBuyBill:
                        sb.Append(@" dbo.Bill_BuyBill ");
                        break;
                    case BillType.BBuyBackBill:
                        sb.Append(@" dbo.Bill_BuyBackBill ");
                        break;
                    case BillType.BBuyExchangeBill:
                        sb.Append(@" dbo.Bill_BuyGoodsExchangeBill ");
                        // For exchange bills, only rows whose InOrOut matches the requested
                        // direction are summed.
                        strqs = @" AND InOrOut=@InOrOut";
                        break;
                    case BillType.BPTCombinSaleBackBill:
                        sb.Append(@" dbo.Bill_PT_Combin_SaleBackBillDetail ");
                        break;
                    case BillType.BPTCombinSaleBill:
                        sb.Append(@" dbo.Bill_PT_Combin_SaleBillDetail ");
                        break;
                    case BillType.BRetailBackBill:
                        sb.Append(@" dbo.Bill_RetailBackBill ");
                        break;
                    case BillType.BSaleBackBill:
                        sb.Append(@" dbo.Bill_SaleBackBill ");
                        break;
                    case BillType.BSaleExchangeBill:
                        sb.Append(@" dbo.Bill_SaleGoodsExchangeBill ");
                        strqs = @" AND InOrOut=@InOrOut";
                        break;
                    case BillType.BSendBackBill:
                        sb.Append(@" dbo.Bill_SendBackBill ");
                        break;
                    case BillType.BSendBill:
                        sb.Append(@" dbo.Bill_SendBill ");
                        break;
                }
                sb.Append(" WHERE BillNumberId=@BillNumberId");
                if (!string.IsNullOrEmpty(strqs))
                {
                    sb.Append(strqs);
                }
                sb.Append(@" GROUP BY PId,KID");
                // InOrOut is always passed, but only the exchange-bill queries use it; inout 0
                // maps to "0" and any other value to "1".
                xlist = DbContext.Query<StockAlarmEntity>(sb.ToString(),new {BillNumberId = billnumberid,InOrOut = inout == 0 ? "0" : "1"}, DbContext.Transaction).AsList();
            }

            var limitqty  = 0m;   //预警数量
            var upqty     = 0m;   //上限数量
            var downqty   = 0m;   //下限数量
            var stockqty  = 0m;   //库存数量
            var addupqty  = 0m;   //变动后库存数量
            var entity    = new StockAlarmEntity();
            foreach (var st in details)
            {
                var pid = Convert.ToInt32(st.PID);
                var kid = Convert.ToInt32(st.KID);
                // Products for which IsServicePType returns true are skipped and never produce an
                // alarm entry.
                if (IsServicePType(pid) == false)
                {
                    sb.Clear();
                    // Takes one alarm row for the PID whose KID matches the detail or equals 1; a
                    // null limit reads as 0.
                    sb.Append(@"SELECT TOP 1 ISNULL(upLimitQty,0) AS upLimitQty, ISNULL(downLimitQty,0) AS downLimitQty FROM bas_StockAlarm WHERE PID=@pid And (KID=@kid or KID=1)");
                    var ent          = DbContext.QueryFirstOrDefault(sb.ToString(), new {pid = pid, kid = kid}, DbContext.Transaction);
                    // Details with no alarm row are left out of the result entirely.
                    if (ent != null)
                    {
                        upqty     = (decimal) ent.upLimitQty;  //上限数量
                        downqty   = (decimal) ent.downLimitQty; //下限数量
                        // Reset for each detail so figures from an earlier detail never carry over
                        // when the limit check below is skipped. In that case the entry keeps
                        // LimitQty 0 and is dropped by the final filter.
                        limitqty  = 0m;
                        stockqty  = 0m;
                        addupqty  = 0m;
                        // Only the limit that fits the direction is checked: inout 1 uses the
                        // lower limit and inout 0 the upper one. A zero limit means no check, and
                        // any other inout value matches neither side.
                        if (downqty != 0 && inout == 1 || upqty != 0 && inout == 0)
                        {
                            sb.Clear();
                            // Stock is summed over the detail's KID and KID 1 together, the same
                            // pair the alarm lookup uses.
                            sb.Append(@"SELECT ISNULL(SUM(Qty),0) AS stockQty FROM main_GoodsStocks Where PID=@pid AND  (KID=@kid or KID=1)");
                            ent            = DbContext.QueryFirstOrDefault(sb.ToString(), new {pid = pid, kid = kid}, DbContext.Transaction);
                            stockqty       = (decimal)ent.stockQty;
                            if (inout == 1)
                            {
                                // When an audited bill is modified, the quantity it already took
                                // out is added back so it is not counted twice. Example: stock 15
                                // plus an earlier 5 gives 20, and a new detail of 12 leaves 8,
                                // below a lower limit of 10, so the row alarms.
                                if (ModifyAuditBill == 1)
                                {
                                        entity     = xlist.Where(item => item.PID == pid && item.KID == kid).FirstOrDefault();
                                        stockqty   = stockqty + (entity == null ? 0 : entity.Qty);
                                }
                                limitqty  = downqty;  
                                addupqty  = stockqty - st.Qty;
                            }
                            else
                            {
                                // Mirror case: the quantity the audited bill already added is
                                // subtracted before the new detail quantity is added on.
                                if (ModifyAuditBill == 1)
                                {
                                    entity     = xlist.Where(item => item.PID == pid && item.KID == kid).FirstOrDefault();
                                    stockqty   = stockqty - (entity == null ? 0 : entity.Qty);
                                }
                                limitqty  = upqty;
                                addupqty  = stockqty + st.Qty;
                            }
                        }
                        // AddUpQty holds the projected stock after this detail; the filters below
                        // recompute that figure from StockQty and Qty.
                        resultentity.Add(new StockAlarmEntity()
                        {
                            PID = st.PID,
                            KID = st.KID,
                            Qty = st.Qty,
                            RowIndex = st.RowIndex,
                            FullName = st.FullName,
                            UserCode = st.UserCode,
                            LimitQty = limitqty,
                            StockQty = stockqty,
                            InOrOut = inout,
                            AddUpQty = addupqty
                        });
                    }
                }
            }
            
            // Kept rows have a nonzero limit and a projected stock either below the lower limit
            // (inout 1) or above the upper limit (otherwise).
            if (inout == 1)
            {
                list = resultentity.Where(item => item.LimitQty != 0 && item.StockQty - item.Qty < item.LimitQty).ToList();
            }
            else
            {
                list = resultentity.Where(item => item.LimitQty != 0 && item.StockQty + item.Qty > item.LimitQty).ToList();
            }

            // Callers get null, not an empty list, when no detail breaches a limit.
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list;
        }
        
        /// <summary>
        ///     该商品，在当前修改的订单中还可以开单的数量
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="orderBillId"></param>
        /// <returns></returns>
        public decimal GetUncompletedQty(BillType billtype, int orderBillId)
        {
            // The remainder is the order row's Qty minus ReachQty. Combined sale bills read the
            // combined order table and every other type reads the plain order table; ISNULL turns
            // a null difference into 0.
            var sql = string.Format(" SELECT ISNULL(Qty-ReachQty,0) AS Qty FROM {0} WHERE ID=@id ",
                billtype == BillType.BPTCombinSaleBill
                    ? "Bill_Combin_OrderBill"
                    : "Bill_OrderBill");
            var qty = DbContext.QueryFirstOrDefault(sql,new { id = orderBillId }, DbContext.Transaction);
            // A missing order row also yields 0, the same value a fully reached order gives.
            var orderqty = qty == null ? 0 : Convert.ToDecimal(qty.Qty);
            return orderqty;
        }

        /// <summary>
        ///     控制数量
        /// </summary>
        /// <param name="qty"></param>
        /// <param name="unqty"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public bool ControlQtyCondition(BillType billtype, decimal qty, decimal unqty, out string flag)
        {
            var flagresult = false;
            // Send, sale and combined sale bills follow the sale-side setting; every other bill
            // type follows the buy-side setting.
            var falglist = (int)billtype == (int)BillType.BSendBill || billtype == BillType.BSaleBill || billtype == BillType.BPTCombinSaleBill ?
                UserConfigSetting.ControlSaleQty : UserConfigSetting.ControlBuyQty;
            flag = "";
            // The flag names the relation opposite to the one the setting allows. Any setting
            // other than 0, 1 or 2 returns false with an empty flag.
            switch (falglist)
            {
                // Setting 0 demands an exact match: qty 5 against unqty 5 passes, while 4 fails.
                case 0:
                    flagresult = qty == unqty;
                    flag = "不等于";
                    break;
                // Setting 1 allows up to the remainder: qty 5 against unqty 8 passes, while qty 9
                // fails.
                case 1:
                    flagresult = qty < unqty || qty == unqty;
                    flag = "大于";
                    break;
                // Setting 2 demands at least the remainder: qty 9 against unqty 8 passes.
                case 2:
                    flagresult = qty > unqty || qty == unqty;
                    flag = "小于";
                    break;
            }
            return flagresult;
        }


        /// <summary>
        ///     检查选中的订单单据是否已经被中止
        ///     审核前检查，当存在中止的订单不允许调用
        ///     需同时支持销售订单和采购订单的判断
        /// </summary>
        /// <param name="billType">25：采购订单 13：销售订单</param>
        /// <param name="orderDetails"></param>
        public void CheckOrderBillIsStop(int billType, DataTable orderDetails)
        {
            var  billinfo = string.Empty;
            var  userrows = string.Empty;
            var  i        = 0;
            var  sorrder  = string.Empty;
            var RowIndex  = 0;
            // Joins every row's orderid with commas, for example "12,15,12"; duplicate ids are
            // kept.
            if (orderDetails != null && orderDetails.Rows.Count > 0)
            {
                foreach (DataRow r in orderDetails.Rows)
                {
                    sorrder = sorrder + r["orderid"] + ",";
                }
            }
            if (!string.IsNullOrEmpty(sorrder) && sorrder.Length > 0)
            {
                // Drops the trailing comma left by the loop.
                sorrder = sorrder.Substring(0, sorrder.Length - 1);
            }
            var sp = new SqlDbParameters();
            sp.Add("@BillType", billType);
            sp.Add("@orderids", sorrder);
            // The procedure gets the bill type and the whole id list as one string. Each returned
            // row carries an orderid and a flag.
            var result = DbContext.QueryDataTable("Web_CheckAllOrderBillIsStop", sp, DbContext.Transaction, null, CommandType.StoredProcedure);
            foreach (DataRow dr in result.Rows)
            {
                // Maps the returned orderid back to the first detail row with that id to get its
                // rowindex. The filter tries both the integer form and the raw value.
                RowIndex = Convert.ToInt32(orderDetails.Select("orderid=" + Convert.ToInt32(dr["orderid"]) + 
                                                           " or orderid=" + dr["orderid"])
                                                            .FirstOrDefault()["rowindex"]);
                // Flag 2 throws at once with a general message, before any later rows are
                // examined.
                if (Convert.ToInt32(dr["flag"]) == 2)
                {
                    billinfo = "调用的单据已被中止，禁止调用";
                    BillHandleResultException.ThrowError(billinfo);
                }
                // Flag 1 collects row numbers shown as rowindex plus one, so rowindex 0 and 2 give
                // "1,3"; i only decides whether a comma is needed.
                if (Convert.ToInt32(dr["flag"]) == 1)
                {
                    if (i != 0)
                    {
                        userrows += ",";
                    }
                    userrows =userrows+(Convert.ToInt32(RowIndex) +1);
                    i       += 1;
                }
            }
            if (userrows != "")
            {
                billinfo = "行数为";
                billinfo += userrows;
                billinfo += "的明细已被中止，禁止调用！";
            }
            // Nothing is thrown when no returned row has flag 1 or 2; other flag values are
            // ignored.
            if (!string.IsNullOrEmpty(billinfo))
            {
                BillHandleResultException.ThrowError(billinfo);
            }
        }

        private IDogsAppService dogApp
        {
            // Resolved from the IoC container on every access; this class holds no instance of its
            // own.
            get { return IocInstance.Resolve<IDogsAppService>(); }
        }

        public void BeforeSaveIndexValidate(string billdate, BillType billtype,int sid, bool isini, int importtype)
        {
            // Passes all arguments unchanged to Validator.BeforeSaveIndexValidate.
            Validator.BeforeSaveIndexValidate(billdate, billtype,sid,isini,importtype);
        }
    }
}
