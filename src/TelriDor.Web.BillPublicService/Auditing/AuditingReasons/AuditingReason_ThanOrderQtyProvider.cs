/*
 * Flags a bill whose quantities exceed what is still open on the order lines they come from.
 * HandleExecute groups the bill's detail lines by order line and product and sums their
 * quantities. For each group linked to an order, it reads qty, reachqty and backqty of that order
 * line from dbo.bill_orderbill. The open amount is qty minus reachqty plus backqty, and each group
 * above it adds a product line to the remarks. The read uses Data.dbContext and its transaction
 * when one is given, and otherwise a new context from the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 单据超出订单数量
    /// </summary>
    public class AuditingReason_ThanOrderQtyProvider : AuditingReasonBase
    {
        public AuditingReason_ThanOrderQtyProvider(IDbContextFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// 实现审核功能
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            // Null details are treated as an empty list, and the method then returns false with a
            // null dto.
            dto = null;
            //获取明细表商品列表
            var detailList = Data.Details ?? new List<AuditingReasonDetailsParams>();
            //按订单分组
            var fromBillGourpDetailList = (from newlist in detailList
                                           group newlist by new
                                           {
                                               // Fullname is part of the key so that it can be
                                               // printed; lines of the same order line and product
                                               // but with different names form separate groups.
                                               OrderBillId = newlist.OrderBillId,
                                               OrderBillNumberId = newlist.OrderBillNumberId,
                                               OrderBillType = newlist.OrderBillType,
                                               PID = newlist.PID,
                                               Fullname=newlist.Fullname
                                           }
                                  into grp
                                           select new
                                           {
                                               grp.Key.PID,
                                               grp.Key.OrderBillNumberId,
                                               grp.Key.OrderBillType,
                                               grp.Key.OrderBillId,
                                               grp.Key.Fullname,
                                               Qty = grp.Sum(t => t.Qty)
                                           }).ToList();
            var resultBool = false;
            var reasons = new List<string>();
            foreach (var itemOrderBill in fromBillGourpDetailList)
            {
                // Groups not linked to an order (number id 0 or less) are skipped.
                if (itemOrderBill.OrderBillNumberId > 0)
                {
                    //查询可操作数量
                    var param = new SqlDbParameters();
                    param.Add("@frombillnumberid", itemOrderBill.OrderBillNumberId);
                    param.Add("@frombilltype", itemOrderBill.OrderBillType);
                    param.Add("@frombillid", itemOrderBill.OrderBillId);
                    var sql = @"select qty,backqty,reachqty from dbo.bill_orderbill where billnumberid=@frombillnumberid and billtype=@frombilltype and id=@frombillid ";
                    // Reusing the given context with its Transaction keeps the read inside that
                    // context's unit of work; the context is left open here, unlike the one
                    // created in the else branch.
                    if (Data.dbContext != null)
                    {
                        var db = Data.dbContext;
                        var itemqty = db.QueryFirstOrDefault<OrderData>(sql, param, db.Transaction);
                        // When no order line matches, there is nothing to compare, and the group
                        // adds no message.
                        if (itemqty != null)
                        {


                            var orderback = itemqty.backqty;
                            var orderqty = itemqty.qty;
                            var orderreachqty = itemqty.reachqty;

                            var billqty = itemOrderBill.Qty;
                            //可操作数量
                            var canqty = orderqty - orderreachqty + orderback;

                            // Example: order qty 100, reachqty 80 and backqty 5 leave 25 open; a
                            // bill group of 30 gives 5, which is reported as excess, while 25 or
                            // less gives zero or a negative value and is ignored.
                            var downqty = billqty - canqty;

                            if (downqty > 0 && downqty != null)
                            {
                                resultBool = true;
                                reasons.Add(string.Format("商品：{0}，超额数量：{1}", itemOrderBill.Fullname, Trim0(downqty)));
                            }
                        }
                    }
                    else
                    {
                        // Without a given context, a new one is created and disposed for each
                        // order group, and the same open-quantity rule is applied.
                        using (var db = this.DBFactory.Create())
                        {
                            var itemqty = db.QueryFirstOrDefault<OrderData>(sql, param, db.Transaction);
                            if (itemqty != null)
                            {
                                var orderback = itemqty.backqty;
                                var orderqty = itemqty.qty;
                                var orderreachqty = itemqty.reachqty;

                                var billqty = itemOrderBill.Qty;
                                //可操作数量
                                var canqty = orderqty - orderreachqty + orderback;

                                var downqty = billqty - canqty;

                                if (downqty > 0 && downqty != null)
                                {
                                    resultBool = true;
                                    reasons.Add(string.Format("商品：{0}，超额数量：{1}", itemOrderBill.Fullname, Trim0(downqty)));
                                }
                            }
                        }
                    }
                }

            }
            if (resultBool)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                // Unlike the other quantity reasons, this reason text uses the configured
                // ReasonText rather than ReasonTitle.
                dto.Reason = ReasonEntity.ReasonText;
                dto.Remarks = ResultListToString(reasons);
            }
            return resultBool;
        }

        /// <summary>
        /// Trailing zeros are removed only when the text has a decimal point, so 12.500 gives 12.5,
        /// 5.000 gives 5 and 120 stays 120; a null value gives an empty string.
        /// </summary>
        public string Trim0(decimal? val)
        {
            var strval = val.ToString();
            if (strval.Contains("."))
            {
                strval = strval.TrimEnd('0').TrimEnd('.');
            }
            return strval;
        }
        /// <summary>
        /// 单据超出订单的审核原因key
        /// </summary>
        /// <returns></returns>
        public override string[] ReasonKey()
        {
            // Only the ThanOrderQty reason key is handled by this provider.
            return new string[] { AuditingReasonSet.ThanOrderQty.ToString() };
        }

        /// <summary>
        /// Maps the columns of dbo.bill_orderbill by name, so the property names match the
        /// lower-case select list.
        /// </summary>
        private class OrderData
        {
            public decimal backqty { get; set; }
            public decimal qty { get; set; }
            public decimal reachqty { get; set; }
        }
    }
}
