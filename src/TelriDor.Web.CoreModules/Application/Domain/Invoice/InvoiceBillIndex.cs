/*
 * Keeps invoice bill index rows in the database in step with bill edits, running each write in the
 * context's current transaction. Insert stamps the creation and bill times, then writes a new row.
 * Update loads the stored row by bill number and bill type, copies the editable fields onto it and
 * saves it. TotalMoneyUpdate adds up the entity's detail lists and writes only the header totals,
 * using raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using JalviTec.ORM.DapperExtensions;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    class InvoiceBillIndex
    {
        /// <summary>
        /// 插入开票单据索引至DB
        /// </summary>
        public long Insert(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            // The creation time comes from the local server clock, and Update never overwrites it.
            entity.CreateDate = DateTime.Now;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            var result = dbContext.Insert<Bill_InvoiceIndex_Entity>(entity, dbContext.Transaction);
            return result;
        }

        /// <summary>
        /// 更新开票单据索引
        /// </summary>
        public bool Update(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            var prelist = new List<IPredicate>();
            // A row is identified by bill number and bill type together, so the same number under
            // another type is a different row.
            prelist.Add(Predicates.Field<Bill_InvoiceIndex_Entity>(f => f.BillNumberID, Operator.Eq, entity.BillNumberID));
            prelist.Add(Predicates.Field<Bill_InvoiceIndex_Entity>(f => f.BillType, Operator.Eq, entity.BillType));
            var predicates = Predicates.Group(GroupOperator.And, prelist.ToArray());
            // Only the first match is used. The same predicate group is passed to the update call
            // below, so it limits which rows are written.
            var bill = dbContext.GetList<Bill_InvoiceIndex_Entity>(predicates, dbContext.Transaction).FirstOrDefault();
            if (bill == null)
                BillHandleResultException.ThrowError("单据不存在，更新失败");

            // Only the fields assigned below are replaced, and every other stored column keeps its
            // value.
            bill.BillDate = entity.BillDate;
            bill.BillCode = entity.BillCode;
            bill.InvoiceCode = entity.InvoiceCode;
            bill.InvoiceMode = entity.InvoiceMode;
            bill.Comment = entity.Comment;
            bill.Explain = entity.Explain;
            bill.BID = entity.BID;
            bill.EID = entity.EID;
            bill.DID = entity.DID;
            bill.Reviser = entity.Reviser;
            bill.Auditor = entity.Auditor;
            bill.LastUpdateTime = DateTime.Now;
            bill.CheckTime = entity.CheckTime;
            bill.TotalQty = entity.TotalQty;
            bill.TotalMoney = entity.TotalMoney;
            bill.SID = entity.SID;
            bill.CID = entity.CID;
            bill.Rate = entity.Rate;
            bill.Tax = entity.Tax;
            bill.NTotalMoney = entity.NTotalMoney;
            // BillTime is derived from BillDate again, the same way Insert does it.
            bill.BillTime = entity.BillDate.ToDayAppendNowTime();
            bill.IfAudit = entity.IfAudit;
            bill.MakeOutMode = entity.MakeOutMode;
            var result = dbContext.Update(bill, dbContext.Transaction, predicates);
            return result;
        }

        public bool TotalMoneyUpdate(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            var sql = @"UPDATE Bill_InvoiceIndex SET 
                                  Totalmoney=@totalMoney
                                  ,ntotalmoney=@ntotalmoney
                                  ,TotalQty=@TotalQty
                            WHERE billnumberid=@billnumberid AND billtype=@billtype";
            // Sums start at zero, so empty detail lists write zero totals. For example, a
            // hand-made line with TaxTotal 100 and MQty 2, plus a product line with InvoiceMoney
            // 50 and InvoiceMQty 1, gives a total money of 150 and a TotalQty of 3.
            Decimal totalMoney = 0;
            Decimal nTotalMoney = 0;
            Decimal mQty = 0;
            //更新表头累计值
            entity.HandMadeDetails.ToList().ForEach(action =>
            {
                totalMoney += action.TaxTotal;
                nTotalMoney += action.NTaxTotal;
                mQty += action.MQty;
            });

            entity.PtypeDetails.ToList().ForEach(action =>
            {
                totalMoney += action.InvoiceMoney;
                nTotalMoney += action.NInvoiceMoney;
                mQty += action.InvoiceMQty;
            });

            // These details add money only, so the quantity comes from the two lists above.
            entity.Details.ToList().ForEach(action =>
            {
                totalMoney += action.InvoiceMoney;
                nTotalMoney += action.NInvoiceMoney;
            });

            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@billnumberid", entity.BillNumberID);
            sqlParams.Add("@billtype", entity.BillType);
            sqlParams.Add("@totalMoney", totalMoney);
            sqlParams.Add("@ntotalMoney", nTotalMoney);
            sqlParams.Add("@TotalQty", mQty);
            // Returns true when the UPDATE changes at least one row.
            var result = dbContext.Execute(sql, sqlParams, dbContext.Transaction) > 0;
            return result;
        }
    }
}
