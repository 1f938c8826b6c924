/*
 * Checks a purchase order's detail lines against the bills they were copied from, before the order
 * is saved. CheckReferBillState reads UserConfigSetting switches, filters
 * BuyOrderBillEntity.Details by FromBillType and queries source tables through IDbContext inside
 * its current transaction. The checks run in a fixed order: allowed source types, purchase request
 * plan state, existence of each referenced bill, quantity against requests or inquiries, and
 * quantity against sales orders. Every failure is reported through BillHandleResultException
 * helpers, either as a hard error or as a confirmation. Confirmations in the quantity checks pass
 * Details.Count * 2, which the same quantity blocks compare with CheckIndex.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
    /// <summary>
    /// 采购订单单据验证实现
    /// </summary>
    public partial class BuyOrderBillDomainValidator : IBuyOrderBillDomainValidator, IDomainValidator
    {
        #region 单据是否引入单据的校验
        /// <summary>
        /// Runs every reference check for the current BuyOrderBillEntity. The order of the steps
        /// decides which problem the user sees first.
        /// </summary>
        private void CheckReferBillState()
        {
            // When this switch is on, every detail line must come from the source bill type(s)
            // chosen by allowsaveonlyreferselectbilltype.
            if (UserConfigSetting.allowsaveonlyreferbill)
            {
                // A one-column table holds one message per offending line, so the confirmation can
                // list all bad rows at once instead of stopping at the first.
                var dtmsg = new System.Data.DataTable();
                dtmsg.Columns.Add(new System.Data.DataColumn("text", typeof(string)));
                var checks = new List<Domain.BuyOrderBillDetailEntity>();
                var typestr = "";
                switch (UserConfigSetting.allowsaveonlyreferselectbilltype)
                {
                    case 0:
                        checks = this.BuyOrderBillEntity.Details.Where(a => a.FromBillType != Models.BillType.SALEORDER_VCHTYPE).ToList();
                        typestr = "销售订单";
                        break;
                    case 1:
                        checks = this.BuyOrderBillEntity.Details.Where(a => a.FromBillType != Models.BillType.BUYREQUESTBILL_VCHTYPE).ToList();
                        typestr = "请购单";
                        break;
                    case 2:
                        checks = this.BuyOrderBillEntity.Details.Where(a => a.FromBillType != Models.BillType.PRICEQUERY_VCHTYPE).ToList();
                        typestr = "询价单";
                        break;
                    case 3:
                        checks = this.BuyOrderBillEntity.Details.Where(a => a.FromBillType != Models.BillType.SALEORDER_VCHTYPE && a.FromBillType != Models.BillType.PRICEQUERY_VCHTYPE && a.FromBillType != Models.BillType.BUYREQUESTBILL_VCHTYPE).ToList();
                        typestr = "销售订单、请购单、询价单";
                        break;

                }
                if (checks.Count > 0)
                {
                    checks.ForEach(a =>
                    {
                        var newrow = dtmsg.NewRow();
                        // __RowIndex is zero-based and is shown plus one, so a line at index 0 is
                        // reported as row 1.
                        newrow[0] = (string.Format("单据第[{0}]行商品【{1}】不是引用{2}的记录，请删除该记录后继续！", a.__RowIndex + 1, a.UserCode, typestr));
                        dtmsg.Rows.Add(newrow);
                    });
                    // The summary text names the allowed source types, and dtmsg carries the
                    // per-row details collected above.
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithDt(true, string.Format("当前系统配置中设置了“只有通过引用{0}的采购订单才允许保存”", typestr), Web.Core.Billings.MsgType.WithBillConfirm, dtmsg);
                }
            }
            // With this switch, lines copied from purchase requests may be saved only when the
            // request's plan state is price comparison, order or put-storage.
            if (UserConfigSetting.allowpassonlypricecompare)
            {
                var checks = BuyOrderBillEntity.Details.Where(a => a.FromBillType == Models.BillType.BUYREQUESTBILL_VCHTYPE);
                if (checks.Any())
                {
                    var ids = checks.Select(a => a.FromBillID);
                    // The ids go in as one comma-joined string that f_split breaks apart on the
                    // server. Ids with no matching row return nothing here and so pass this step;
                    // the existence loop below looks them up.
                    var planstates = this.IDbContext.Query<dynamic>("select id,planstate from Bill_BuyRequestBill where id in (select a from dbo.f_split(@ids,',')) and billtype=204", new { ids = string.Join(",", ids) }, this.IDbContext.Transaction).ToList();
                    var ugeplanstates = new List<int> { (int)TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain.BuyRequestStateEnum.PriceComparison, (int)TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain.BuyRequestStateEnum.Order, (int)TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain.BuyRequestStateEnum.PutStorage };
                    // Only the first request in a disallowed state is reported.
                    if (planstates.Any(a => !ugeplanstates.Contains(a.planstate)))
                    {
                        // The row shown is the first detail line that points at that request, even
                        // if several lines share it.
                        var invalidid = planstates.FirstOrDefault(a => !ugeplanstates.Contains(a.planstate)).id;
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行采购订单引入请购单后，只有请购计划状态为“比价/订单/入库”时才允许保存！", checks.FirstOrDefault(a => a.FromBillID == invalidid && a.FromBillType == Models.BillType.BUYREQUESTBILL_VCHTYPE).__RowIndex + 1));
                    }
                }
            }

            #region 引用单据是否存在
            //引用订单是否存在
            foreach (var item in BuyOrderBillEntity.Details)
            {
                // A FromBillID of 0 means the line has no source bill and is not looked up.
                if (item.FromBillID != 0)
                {
                    if (item.FromBillType == Models.BillType.SALEORDER_VCHTYPE)
                    {
                        // The query returns a row only when a sales order with this id and bill
                        // type exists; null means it was deleted or its type changed.
                        var tmp = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid and BillType=@billtype", new { orderid = item.FromBillID, billtype = item.FromBillType }, IDbContext.Transaction);
                        if (tmp == null)
                        {
                            TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    else if (item.FromBillType == Models.BillType.BUY_REJECTBILL_VCHTYPE)
                    {
                        var tmp = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_BuyQCRejectBill WHERE ID=@orderid and BillType=@billtype", new { orderid = item.FromBillID, billtype = item.FromBillType }, IDbContext.Transaction);
                        if (tmp == null)
                        {
                            TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的采购拒收单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                        }
                        continue;
                    }
                    else
                    {
                        // Any other source type is looked up in both the ask-price and purchase
                        // request tables through UNION ALL, and the first row found supplies
                        // IsStop.
                        var tmp = IDbContext.QueryFirstOrDefault(@"
                                        SELECT IsStop FROM Bill_AskPriceBill WHERE ID=@orderid and BillType=@billtype
                                        union all
                                        SELECT IsStop FROM Bill_BuyRequestBill WHERE ID=@orderid and BillType=@billtype", new { orderid = item.FromBillID, billtype = item.FromBillType }, IDbContext.Transaction);
                        if (tmp == null)
                        {
                            TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的询价单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                        }
                        // This overload takes a condition and reports only when IsStop equals 1.
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(tmp.IsStop == 1, string.Format("单据第 [{0}] 行商品引用的询价单记录已被中止，不能保存！", item.__RowIndex + 1));
                    }
                }
            }


            #endregion

            #region 采购数量不允许大于订单或请购数量
            // The quantity checks are skipped when CheckIndex equals twice the line count (the
            // sales order check only when its setting allows confirmation). That
            // is the same value the confirm-with-skip calls below pass along. With 3 detail lines,
            // for example, the marker is 6, and a resave that carries 6 bypasses these checks.
            if (!(BuyOrderBillEntity.CheckIndex == BuyOrderBillEntity.Details.Count * 2))
            {
                // CheckOrderOrBuyQty turns on comparing ordered quantities with what is still open
                // on request or inquiry source lines.
                if (UserConfigSetting.CheckOrderOrBuyQty)
                {
                    if (BuyOrderBillEntity.Details.Any(a => a.FromBillType == Models.BillType.BUYREQUESTBILL_VCHTYPE || a.FromBillType == Models.BillType.PRICEQUERY_VCHTYPE))
                    {
                        // Lines are grouped by source bill number, id and type, and their Qty
                        // summed, so several order lines drawing on one source line are checked as
                        // a total. Example: lines of 4 and 6 from the same request line give one
                        // entry with Qty 10.
                        var source = BuyOrderBillEntity.Details.Where(a => a.FromBillType == Models.BillType.BUYREQUESTBILL_VCHTYPE || a.FromBillType == Models.BillType.PRICEQUERY_VCHTYPE).ToLookup(a => new { a.FromBillNumberID, FromBillID = a.FromBillID, FromBillType = a.FromBillType }).Select(a =>
                          new { FromBillNumberID = a.Key.FromBillNumberID, FromBillType = a.Key.FromBillType, FromBillID = a.Key.FromBillID, Qty = a.Sum(b => b.Qty) });

                        // ControlOrderOrBuyQty 0 gives "<>", 1 gives "<" and any other value gives
                        // ">". The operator sits between the open source quantity and the ordered
                        // total. Example: open 8, ordered 10, value 1 gives 8 < 10, which is true,
                        // so that source is returned as a violation.
                        var checkwhere = UserConfigSetting.ControlOrderOrBuyQty == 0 ? "<>" : UserConfigSetting.ControlOrderOrBuyQty == 1 ? "<" : ">";

                        DbConnection.SqlDbParameters parameters = new DbConnection.SqlDbParameters();
                        var sqlline = "";
                        var sqlwhere = "";
                        int index = 0;
                        // Builds one UNION ALL query with one SELECT per grouped source. The index
                        // suffix keeps each SELECT's parameters apart.
                        foreach (var item in source)
                        {
                            if (item.FromBillType == Models.BillType.BUYREQUESTBILL_VCHTYPE)
                            {
                                // The open quantity on a request is Qty minus OrderQty. The SELECT
                                // returns a row only when the comparison holds, so any row
                                // returned is a violation.
                                sqlline += sqlwhere + string.Format(@"select top 1 billnumberid,billtype,id,@qty{0} iqty,Qty-OrderQty Qty from Bill_BuyRequestBill where billnumberid=@frombillnumberid{1} and billtype=@frombilltype{2} and id=@frombillid{3} and Qty-OrderQty{4}@qty{5}", index, index, index, index, checkwhere, index);
                            }
                            else if (item.FromBillType == Models.BillType.PRICEQUERY_VCHTYPE)
                            {
                                // An inquiry source is checked against the request line it was
                                // itself created from, found by joining on the inquiry's From*
                                // columns.
                                sqlline += sqlwhere + string.Format(@"select top 1 a.billnumberid,a.billtype,a.id,@qty{0} iqty,b.Qty-b.OrderQty Qty from Bill_AskPriceBill a
                                                inner join Bill_BuyRequestBill b on a.Frombillnumberid=b.billnumberid and a.frombilltype=b.billtype and a.frombillid=b.id
                                                where a.billnumberid=@frombillnumberid{1} and a.billtype=@frombilltype{2} and a.id=@frombillid{3} and b.Qty-b.OrderQty{4}@qty{5}", index, index, index, index, checkwhere, index);
                            }
                            else
                            {
                                // Skipping before index++ keeps parameter suffixes consecutive.
                                continue;
                            }
                            // The first SELECT gets no prefix; each later one is joined with UNION
                            // ALL.
                            sqlwhere = " union all ";
                            parameters.Add("@frombillnumberid" + index, item.FromBillNumberID);
                            parameters.Add("@frombilltype" + index, item.FromBillType);
                            parameters.Add("@frombillid" + index, item.FromBillID);
                            parameters.Add("@qty" + index, item.Qty);
                            index++;
                        }
                        // sqlline stays empty when no source entry produced a SELECT, and the
                        // query is then skipped.
                        if (!string.IsNullOrEmpty(sqlline))
                        {
                            // Only the first violating row is read and reported.
                            var invalidbill = IDbContext.QueryFirstOrDefault(sqlline, parameters, IDbContext.Transaction);
                            if (invalidbill != null)
                            {
                                // A value of 1 makes the violation a confirmation the user can
                                // skip, carrying Details.Count * 2. Any other value makes it a
                                // hard error.
                                if (UserConfigSetting.ControlOrderOrBuyQtyCheck == 1)
                                {
                                    // The relation word is chosen from checkwhere and reads from
                                    // the order's side: "<" on open versus ordered is shown as the
                                    // ordered quantity being greater. The open quantity is
                                    // formatted with the quantity digit setting.
                                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("单据第[{0}]行商品采购基本数量[{1}]{2}关联请购单未请购基本数量[{3}]", BuyOrderBillEntity.Details.FirstOrDefault(a => a.FromBillNumberID == invalidbill.billnumberid && a.FromBillID == invalidbill.id && a.FromBillType == (Models.BillType)invalidbill.billtype).__RowIndex + 1, invalidbill.iqty, checkwhere == "<>" ? "不等于" : checkwhere == "<" ? "大于" : "小于", DigitConfigSetting.FormaDigit(invalidbill.Qty, TelriDor.DigitType.Qty))
                                     , Web.Core.Billings.MsgType.WithBillConfirm, BuyOrderBillEntity.Details.Count * 2);
                                }
                                else
                                {
                                    // Same message as the confirmation, with the text asking the
                                    // user to check and retry, and nothing to skip.
                                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品采购基本数量[{1}]{2}关联请购单未请购基本数量[{3}]，请确认后重试！", BuyOrderBillEntity.Details.FirstOrDefault(a => a.FromBillNumberID == invalidbill.billnumberid && a.FromBillID == invalidbill.id && a.FromBillType == (Models.BillType)invalidbill.billtype).__RowIndex + 1, invalidbill.iqty, checkwhere == "<>" ? "不等于" : checkwhere == "<" ? "大于" : "小于", DigitConfigSetting.FormaDigit(invalidbill.Qty, TelriDor.DigitType.Qty))
                                    );
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 采购数量不允许大于销售订单数量

            // Unlike the previous block, the CheckIndex marker bypasses this block only when
            // ControlBuySaleQtyCheck is 1; in hard-error mode it always runs.
            if (!(BuyOrderBillEntity.CheckIndex == BuyOrderBillEntity.Details.Count * 2 && UserConfigSetting.ControlBuySaleQtyCheck == 1))
            {
                // Bills flagged GenerateBill also skip the sales order quantity check.
                if (UserConfigSetting.CheckBuySaleQty && !BuyOrderBillEntity.GenerateBill)
                {

                    if (BuyOrderBillEntity.Details.Any(a => a.FromBillType == Models.BillType.SALEORDER_VCHTYPE))
                    {
                        // As above, lines are grouped per source sales order line with their
                        // quantities summed.
                        var source = BuyOrderBillEntity.Details.Where(a => a.FromBillType == Models.BillType.SALEORDER_VCHTYPE).ToLookup(a => new { a.FromBillNumberID, FromBillID = a.FromBillID, FromBillType = a.FromBillType }).Select(a =>
                          new { FromBillNumberID = a.Key.FromBillNumberID, FromBillType = a.Key.FromBillType, FromBillID = a.Key.FromBillID, Qty = a.Sum(b => b.Qty) });

                        // ControlBuySaleQty maps to the operator the same way as
                        // ControlOrderOrBuyQty above.
                        var checkwhere = UserConfigSetting.ControlBuySaleQty == 0 ? "<>" : UserConfigSetting.ControlBuySaleQty == 1 ? "<" : ">";

                        DbConnection.SqlDbParameters parameters = new DbConnection.SqlDbParameters();
                        var sqlline = "";
                        var sqlwhere = "";
                        int index = 0;
                        foreach (var item in source)
                        {
                            if (item.FromBillType == Models.BillType.SALEORDER_VCHTYPE)
                            {
                                // The open quantity on a sales order line is Qty minus
                                // buyOrderreferqty, compared with the summed order quantity.
                                sqlline += sqlwhere + string.Format(@"select top 1 billnumberid,billtype,id,@qty{0} iqty,Qty-buyOrderreferqty Qty from bill_orderbill where billtype = 300 and  billnumberid=@frombillnumberid{1} and billtype=@frombilltype{2} and id=@frombillid{3} and Qty-buyOrderreferqty{4}@qty{5}", index, index, index, index, checkwhere, index);
                            }
                            else
                            {
                                // Skipping before index++ keeps parameter suffixes consecutive.
                                continue;
                            }
                            sqlwhere = " union all ";
                            parameters.Add("@frombillnumberid" + index, item.FromBillNumberID);
                            parameters.Add("@frombilltype" + index, item.FromBillType);
                            parameters.Add("@frombillid" + index, item.FromBillID);
                            parameters.Add("@qty" + index, item.Qty);
                            index++;
                        }
                        if (!string.IsNullOrEmpty(sqlline))
                        {
                            // As above, only the first violating row is read.
                            var invalidbill = IDbContext.QueryFirstOrDefault(sqlline, parameters, IDbContext.Transaction);
                            if (invalidbill != null)
                            {
                                // A value of 1 gives a skippable confirmation carrying
                                // Details.Count * 2; otherwise the violation is a hard error.
                                if (UserConfigSetting.ControlBuySaleQtyCheck == 1)
                                {
                                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("单据第[{0}]行商品采购基本数量[{1}]{2}关联销售订单未订购基本数量[{3}]", BuyOrderBillEntity.Details.FirstOrDefault(a => a.FromBillNumberID == invalidbill.billnumberid && a.FromBillID == invalidbill.id && a.FromBillType == (Models.BillType)invalidbill.billtype).__RowIndex + 1, invalidbill.iqty, checkwhere == "<>" ? "不等于" : checkwhere == "<" ? "大于" : "小于", DigitConfigSetting.FormaDigit(invalidbill.Qty, TelriDor.DigitType.Qty))
                                       , Web.Core.Billings.MsgType.WithBillConfirm, BuyOrderBillEntity.Details.Count * 2);
                                }
                                else
                                {
                                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品采购基本数量[{1}]{2}关联销售订单未订购基本数量[{3}]，请确认后重试！", BuyOrderBillEntity.Details.FirstOrDefault(a => a.FromBillNumberID == invalidbill.billnumberid && a.FromBillID == invalidbill.id && a.FromBillType == (Models.BillType)invalidbill.billtype).__RowIndex + 1, invalidbill.iqty, checkwhere == "<>" ? "不等于" : checkwhere == "<" ? "大于" : "小于", DigitConfigSetting.FormaDigit(invalidbill.Qty, TelriDor.DigitType.Qty))
                                    );
                                }

                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
