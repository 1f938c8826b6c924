/*
 * Validates an invoice bill input before it is accepted, stopping at the first failing check and
 * returning that check's error list. Validate first checks the header references (the S, B, E and
 * D type ids) through the injected validators. It then runs the detail checks for the selected
 * MakeOutMode: 1 checks rows built from whole source bills, 2 checks goods rows and 3 checks
 * hand-made rows. Finally it runs InvoiceBillCheckManager and the base validator. One database
 * context is opened per Validate call and passed to every check, and the checks that query the
 * database use its current transaction. The two bill-type arrays decide which sign each row's
 * amount or quantity may carry.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.Caches;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation
{
    public class InvoiceBillValidator : ValidatorBase
    {
        /// <summary>
        /// Only used to open a fresh context inside each Validate call; the constructor does
        /// nothing else.
        /// </summary>
        private readonly IDbContextFactory dbConnectionFactory;
        /// <summary>
        /// These validators are set through properties, not the constructor, and are dereferenced
        /// without null checks, so all five must be assigned before Validate runs.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        //负向单据
        int[] negativeBill_List = new int[] { 215, 45, 6, 805 };
        //变动单据
        int[] changeBill_List = new int[] { 160, 161 };

        public InvoiceBillValidator(IDbContextFactory dbConnectionFactory)
        {
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null, not an empty list, when the target is not a Bill_InvoiceIndexInput, so
        /// callers must handle a null result.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var entity = target as Bill_InvoiceIndexInput;

            if (entity == null)
            {
                return null;
            }

            var result = new List<ValidationResult>();

            // Every check below shares this context, and the using block disposes it even when a
            // check returns early.
            using (var dbContext = dbConnectionFactory.Create())
            {
                var busResult = null as List<ValidationResult>;

                busResult = this.StypeValidator.Validate(dbContext, entity.SID, entity.SFullName, "sid");
                if (busResult.HasError())
                    return busResult;

                busResult = this.BtypeValidator.Validate(dbContext, entity.BID, -1, entity.BFullName, "bid", "结算单位", entity.BillType);
                if (busResult.HasError())
                    return busResult;

                busResult = this.EtypeValidator.Validate(dbContext, entity.EID, -1, entity.EFullName, "eid", "经手人");
                if (busResult.HasError())
                    return busResult;

                busResult = this.DtypeValidator.Validate(dbContext, entity.DID, entity.DFullName, "did");
                if (busResult.HasError())
                    return busResult;

                //业务层校验
                var handMadeDetails = HandMadeDetailsValidate(dbContext, entity);
                // Each detail check returns null at once unless MakeOutMode equals its own mode
                // (3, 2 or 1), so at most one of them inspects rows; a mode outside 1 to 3 skips
                // all three.
                if (handMadeDetails != null)
                {
                    return handMadeDetails;
                }
                var ptypeDetails = PtypeDetailsValidate(dbContext, entity);
                if (ptypeDetails != null)
                {
                    return ptypeDetails;
                }
                var billwithDetails = BillWithDetailsValidate(dbContext, entity);
                if (billwithDetails != null)
                {
                    return billwithDetails;
                }


                // Any non-null list from the manager is returned as is, even an empty one, and
                // then base.Validate is not reached.
                var manager = new InvoiceBillCheckManager(dbContext, entity);
                result = manager.Execute();
                if (result != null)
                    return result;
            }
            // Reached only when every earlier check returned null or a list without errors.
            return base.Validate(target);
        }

        /*
        *1、校验是否引入相关单据
        *2、校验单据表体的本次开票金额不能为空
        */
        private List<ValidationResult> BillWithDetailsValidate(IDbContext dbContext, Bill_InvoiceIndexInput entity)
        {
            // Errors from this method are attached to this grid key so the UI can point at the
            // offending row.
            var gridName = "gridbill";
            // Only the whole-bill mode (1) is checked here.
            if (entity.MakeOutMode != 1)
                return null;
            var result = new List<ValidationResult>();
            List<Bill_InvoiceWithBillIndex> details = entity.Details;
            if (details == null || details.Count <= 0)
            {
                // An empty or missing detail list is reported against the grid as a whole, with no
                // row.
                return result.AddError($"按整单开票情况下，明细行不允许为空！").WithGrid(gridName);
            }
            foreach (Bill_InvoiceWithBillIndex item in details)
            {
                // __RowIndex is zero-based; adding 1 gives the row number shown in messages and
                // used for placing the error, so __RowIndex 0 is reported as row 1.
                var rowIndex = item.__RowIndex + 1;
                //1、校验是否引入相关单据
                if (item.FromBillNumberID <= 0)
                {
                    return result.AddErrorWithGrid($"按整单开票情况下，必须引入相关单据！", gridName, rowIndex);
                }
                // Only a null amount is rejected; zero passes here and in the sign checks.
                if (item.NInvoiceMoney == null)
                {
                    return result.AddErrorWithGrid($"按整单开票情况下,单据表体第{rowIndex}行没有填写本次开票金额！", gridName, rowIndex, "ninvoicemoney");
                }
                //校验方向
                var directionResult = checkSourceBillIndexValidate_BillDirection(rowIndex, gridName, item);
                // The loop stops at the first row with a wrong sign, so only one row error is
                // returned.
                if (directionResult != null)
                    return directionResult;
            }

            // The database checks run only after every row has passed the local checks, which also
            // guarantees that NInvoiceMoney is non-null when the change-bill query writes it into
            // SQL.
            result = checkSourceBillIsRedword_Bill(dbContext, entity, gridName);
            if (result != null)
                return result;
            result = CheckSourceBillIndexValidate_ChangeBill(dbContext, entity, gridName);
            if (result != null)
                return result;
            // Both database checks returned null when this line is reached, so a passing input
            // yields null.
            return result;
        }

        /*
        * 是否引用到的单据红冲掉了
        */
        private List<ValidationResult> checkSourceBillIsRedword_Bill(IDbContext dbContext, Bill_InvoiceIndexInput dto, string gridName)
        {
            // Builds one UNION ALL query with one SELECT per detail row. Each SELECT looks up that
            // row's source bill in its type's index table and keeps it only if redword is
            // non-zero. The row number is written into the query as a literal, so a hit says which
            // row it came from. TOP 1 means a single offending row is reported.
            var result = new List<ValidationResult>();
            var strSql = new StringBuilder();
            var list = dto.Details ?? new List<Bill_InvoiceWithBillIndex>();
            
            //检查是否已经红冲
            strSql.Append("SELECT  TOP 1 billtype,billcode,rowindex  FROM (");
            var index = 0;
            foreach (var d in list)
            {
                var rowIndex = d.__RowIndex + 1;
                // The index table depends on each row's source bill type, so rows that cite
                // different bill types query different tables.
                var indexTable = BillTypeOfTable.GetIndexTable(d.FromBillType.ToBillType());
                // The counter places UNION ALL between the SELECTs and never before the first one.
                if (index > 0)
                {
                    strSql.Append(" UNION ALL ");
                }
                strSql.Append($" SELECT  billtype,billcode,{rowIndex} as rowindex  FROM [{indexTable}] where billnumberid={d.FromBillNumberID} AND billtype={d.FromBillType} AND redword<>0");
                index++;
            }

            strSql.Append(" ) a");
            // SelectFirstRow returns null when no source bill is red-flagged, which lets the check
            // pass.
            var erroItem = dbContext.SelectFirstRow(strSql.ToString(),dbContext.Transaction);
            if (erroItem == null)
                return null;
            var rowindex = erroItem.GetValue<int>("rowindex");
            var billcode = erroItem.GetValue<string>("billcode");
            // The error is placed on the ninvoicemoney column of the reported row.
            return result.AddErrorWithGrid($"引入的单据编号【{billcode}】已被红冲，请确认后重试！", gridName, rowindex, "ninvoicemoney");
        }

        /// <summary>
        /// Applies only to rows whose source type is in changeBill_List, which the per-row
        /// direction check lets through in both signs. It compares the sign of the entered amount
        /// with the source header total net of preference money. Example: a source total of -500
        /// with an invoice amount of 200 fails, while -200 passes; an amount of 0 against -500 also
        /// fails, because zero counts as non-negative.
        /// </summary>
        private List<ValidationResult> CheckSourceBillIndexValidate_ChangeBill(
            IDbContext dbContext,
            Bill_InvoiceIndexInput dto,
            string gridName)
        {
            var result = new List<ValidationResult>();
            var strSql = new StringBuilder();
            //这个校验只校验【采购变动单】【销售变动单】，这个单据比较特别，使用的单据既是正数有是负数 ，所以就将两个单据的表头金额联查过来，
            var list = (dto.Details ?? new List<Bill_InvoiceWithBillIndex>())
                .FindAll(match => Array.IndexOf(changeBill_List, match.FromBillType) >= 0);

            // When no row cites a change bill, no query is run.
            if (list.Count <= 0) return null;
            strSql.Append("SELECT  *  FROM (");
            var index = 0;
            foreach (var d in list)
            {
                var rowIndex = d.__RowIndex + 1;
                var indexTable = BillTypeOfTable.GetIndexTable(d.FromBillType.ToBillType());
                if (index > 0)
                {
                    strSql.Append(" UNION ALL ");
                }
                strSql.Append($" SELECT {d.NInvoiceMoney} as  ninvoicemoney ,(NTotalMoney-Npreferencemoney) as sourcetotal,  billtype,billcode,{rowIndex} as rowindex  FROM [{indexTable}] ");
                // redword=0 drops reversed source bills; those were already rejected by the
                // redword check that runs first.
                strSql.Append($" WHERE billnumberid={d.FromBillNumberID} AND billtype={d.FromBillType} AND redword=0");
                index++;
            }

            strSql.Append(" ) sourcebill");
            var redList = dbContext.Select(strSql.ToString(),dbContext.Transaction);
            // If no source rows are found, the check passes.
            if (redList == null || redList.Count <= 0)
                return null;
            //检查
            foreach (var item in redList)
            {
                var rowindex = item.GetValue<int>("rowindex");
                var billcode = item.GetValue<string>("billcode");
                var billtype = item.GetValue<int>("billtype").ToBillType();
                var invoice_money = item.GetValue<decimal>("ninvoicemoney");
                var source_total = item.GetValue<decimal>("sourcetotal");

                // Zero on either side counts as non-negative, so a total of 0 matches only a
                // non-negative amount.
                if (invoice_money >= 0 && source_total >= 0 || (invoice_money < 0 && source_total < 0))
                {
                    continue;
                }
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(billtype)}】的情况下,单据表体第{rowindex}行的本次开票金额必须与单据金额正负方向一致！", gridName, rowindex, "ninvoicemoney");
            }
            return null;
        }

        //判断单据的正负方向，变动单据特殊处理
        private List<ValidationResult> checkSourceBillIndexValidate_BillDirection(int rowIndex, string gridName, Bill_InvoiceWithBillIndex bill)
        {
            var result = new List<ValidationResult>();
            var billType = bill.FromBillType.ToBillType();
            var indexTable = BillTypeOfTable.GetIndexTable(billType);
            if (bill.NInvoiceMoney > decimal.Zero && Array.Exists(negativeBill_List, m => m == bill.FromBillType))
            {
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(billType)}】的情况下,单据表体第{rowIndex}行的本次开票金额只能为负数或零！", gridName, rowIndex, "ninvoicemoney");
            }
            else if (bill.NInvoiceMoney < decimal.Zero 
                && !Array.Exists(negativeBill_List, m => m == bill.FromBillType) 
                && !Array.Exists(changeBill_List, m => m == bill.FromBillType))
            {
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(billType)}】的情况下,单据表体第{rowIndex}行的本次开票金额只能为正数或零！", gridName, rowIndex, "ninvoicemoney");
            }
            return null;
        }
        /// <summary>
        /// Goods-row mode (2) applies these checks to each row, in order: both source ids must be
        /// positive, the quantity must be non-zero, the amount must be present, quantity and amount
        /// must share a sign, the product must exist, and the quantity must follow the source
        /// type's direction. Example: quantity 3 with amount -10 fails, while quantity 3 with
        /// amount 0 passes the sign check.
        /// </summary>
        private List<ValidationResult> PtypeDetailsValidate(IDbContext dbContext, Bill_InvoiceIndexInput entity)
        {
            var gridName = "gridgoods";

            if (entity.MakeOutMode != 2)
                return null;
            var result = new List<ValidationResult>();
            List<Bill_InvoiceWithPtypeDetails> details = entity.PtypeDetails;
            if (details == null || details.Count <= 0)
            {
                // An empty or missing goods list is reported against row 1 of the grid.
                return result.AddError($"按商品明细开票情况下，明细行不允许为空！").WithGrid(gridName, 1);
            }
            foreach (var item in details)
            {
                var rowIndex = item.__RowIndex + 1;
                //1、校验是否引入相关单据
                if (item.FromBillID <= 0 || item.FromBillNumberID <= 0)
                {
                    return result.AddErrorWithGrid($"按商品明细开票情况下，必须引入相关单据！", gridName, rowIndex);
                }
                //2、校验开票数量为0
                if ((item.InvoiceMQty ?? 0) == decimal.Zero)
                {
                    return result.AddErrorWithGrid($"按商品明细开票情况下，单据表体第{rowIndex}行没有填写开票数量或开票数量为零！", gridName, rowIndex, "invoicemqty");
                }
                if (item.NInvoiceMoney == null)
                {
                    return result.AddErrorWithGrid($"按商品明细开票情况下，单据表体第{rowIndex}行没有填写本次开票金额！", gridName, rowIndex, "ninvoicemoney");
                }
                // The null and zero checks above make these fallbacks a formality; only a zero
                // amount reaches the sign test, which skips it.
                var itemMQTY=item.InvoiceMQty??0;
                var itemNInvoiceMoney=item.NInvoiceMoney??0;
                //3、数量与金额方向一致
                if (itemMQTY != decimal.Zero && itemNInvoiceMoney != decimal.Zero && !((itemMQTY > decimal.Zero && itemNInvoiceMoney > decimal.Zero) || (itemMQTY < decimal.Zero && itemNInvoiceMoney < decimal.Zero)))
                {
                    return result.AddErrorWithGrid($"按商品明细开票情况下，单据表体第{rowIndex}行的本次开票数量、金额必须正负方向一致！", gridName, rowIndex, "ninvoicemoney");
                }

                //商品是否存在
                var result1 = PTypeValidator.Validate(dbContext, item.PID, rowIndex, item.FullName, "usercode", "开票商品");
                if (result1.HasError())
                    return result1;

                /*
                *校验单据和方向 ，方向以数量为准
                */
                result1 = checkSourceBillDetailsValidate_BillDirection(rowIndex, gridName, item);
                // The direction is judged by quantity only, since the amount was already tied to
                // the quantity's sign above.
                if (result1.HasError())
                    return result1;
            }

            // The same two database checks as the whole-bill mode follow, this time on the goods
            // rows.
            result = checkSourceBillIsRedword_Ptype(dbContext, entity, gridName);
            if (result != null)
                return result;
            result = CheckSourceBillDetailsValidate_ChangeBill(dbContext, entity, gridName);
            if (result != null)
                return result;
            return result;
        }

        /*
       * 是否引用到的单据红冲掉了
       */
        private List<ValidationResult> checkSourceBillIsRedword_Ptype(IDbContext dbContext, Bill_InvoiceIndexInput dto, string gridName)
        {
            // Uses the same UNION ALL query shape as the whole-bill redword check, built from the
            // goods rows; the error is placed on the invoicemqty column.
            var result = new List<ValidationResult>();
            var strSql = new StringBuilder();
            var list = dto.PtypeDetails ?? new List<Bill_InvoiceWithPtypeDetails>();
            
            //检查是否已经红冲
            strSql.Append("SELECT  TOP 1 billtype,billcode,rowindex  FROM (");
            var index = 0;
            foreach (var d in list)
            {
                var rowIndex = d.__RowIndex + 1;
                var indexTable = BillTypeOfTable.GetIndexTable(d.FromBillType.ToBillType());
                if (index > 0)
                {
                    strSql.Append(" UNION ALL ");
                }
                strSql.Append($" SELECT  billtype,billcode,{rowIndex} as rowindex  FROM [{indexTable}] where billnumberid={d.FromBillNumberID} AND billtype={d.FromBillType} AND redword<>0");
                index++;
            }

            strSql.Append(" ) a");
            var erroItem = dbContext.SelectFirstRow(strSql.ToString(), dbContext.Transaction);
            if (erroItem == null)
                return null;
            var rowindex = erroItem.GetValue<int>("rowindex");
            var billcode = erroItem.GetValue<string>("billcode");
            return result.AddErrorWithGrid($"引入的单据编号【{billcode}】已被红冲，请确认后重试！", gridName, rowindex, "invoicemqty");
        }

        //判断单据的正负方向，变动单据特殊处理
        private List<ValidationResult> checkSourceBillDetailsValidate_BillDirection(int rowIndex, string gridName, Bill_InvoiceWithPtypeDetails bill)
        {
            // Uses the same type rules as the whole-bill direction check, applied to InvoiceMQty.
            // A zero quantity was rejected earlier, so every row that reaches this point is either
            // positive or negative.
            var result = new List<ValidationResult>();
            if (bill.InvoiceMQty > decimal.Zero && Array.Exists(negativeBill_List, m => m == bill.FromBillType))
            {
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(bill.FromBillType.ToBillType())}】的情况下,单据表体第{rowIndex}行的本次开票数量只能为负数！", gridName, rowIndex, "invoicemqty");
            }
            else if (bill.InvoiceMQty < decimal.Zero
                && !Array.Exists(negativeBill_List, m => m == bill.FromBillType)
                && !Array.Exists(changeBill_List, m => m == bill.FromBillType))
            {
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(bill.FromBillType.ToBillType())}】的情况下,单据表体第{rowIndex}行的本次开票数量只能为正数！", gridName, rowIndex, "invoicemqty");
            }
            return null;
        }

        /// <summary>
        /// Applies only to goods rows that cite a change bill. It reads the quantity from the exact
        /// source detail row (ID plus billnumberid) and compares its sign with the entered
        /// quantity.
        /// </summary>
        private List<ValidationResult> CheckSourceBillDetailsValidate_ChangeBill(
            IDbContext dbContext,
            Bill_InvoiceIndexInput dto,
            string gridName)
        {
            var result = new List<ValidationResult>();
            var strSql = new StringBuilder();
            //这个校验只校验【采购变动单】【销售变动单】，这个单据比较特别，使用的单据既是正数有是负数 ，所以就将两个单据的表头金额联查过来，
            var list = (dto.PtypeDetails ?? new List<Bill_InvoiceWithPtypeDetails>())
                .FindAll(match => Array.IndexOf(changeBill_List, match.FromBillType) >= 0);

            // When no row cites a change bill, no query is run.
            if (list.Count <= 0) return null;
            strSql.Append("SELECT   *  FROM (");
            var index = 0;
            foreach (var d in list)
            {
                var rowIndex = d.__RowIndex + 1;
                var detailTable = getDetailsTableName(d.FromBillType.ToBillType());
                if (index > 0)
                {
                    strSql.Append(" UNION ALL ");
                }
                // The CASE flips the stored quantity for type 160 with inorOut 0 and for type 161
                // with inorOut 1. Example: a stored mqty of 4 becomes -4, so an invoice quantity
                // of 2 fails and -2 passes.
                strSql.Append($" SELECT {d.InvoiceMQty} as  invoicemqty ,(CASE WHEN (billtype=160 AND inorOut=0) OR (billtype=161 AND inorOut=1)  THEN  -1*mqty ELSE mqty END) as mqty,  billtype,{rowIndex} as rowindex  FROM [{detailTable}] ");
                strSql.Append($" WHERE  ID={d.FromBillID} AND  billnumberid={d.FromBillNumberID} AND billtype={d.FromBillType} AND redword=0");
                index++;
            }

            strSql.Append(" ) sourcebill");
            var redList = dbContext.Select(strSql.ToString(), dbContext.Transaction);
            if (redList == null || redList.Count <= 0)
                return null;
            //检查
            foreach (var item in redList)
            {
                var rowindex = item.GetValue<int>("rowindex");
                var billtype = item.GetValue<int>("billtype").ToBillType();
                var invoice_mqty = item.GetValue<decimal>("invoicemqty");
                var source_mqty = item.GetValue<decimal>("mqty");

                // A zero on either side passes; otherwise both quantities must share a sign.
                if (source_mqty == decimal.Zero || invoice_mqty == decimal.Zero || (invoice_mqty > decimal.Zero && source_mqty > decimal.Zero) || (invoice_mqty < decimal.Zero && source_mqty < decimal.Zero))
                {
                    continue;
                }
                return result.AddErrorWithGrid($"引用【{BillTypeOfTable.GetBillName(billtype)}】的情况下,单据表体第{rowindex}行的本次开票数量必须与商品数量的正负方向一致！", gridName, rowindex, "invoicemqty");
            }
            return null;
        }

        /// <summary>
        /// Thin wrapper that maps a bill type to its detail table.
        /// </summary>
        private string getDetailsTableName(BillType billtype)
        {
            return BillTypeOfTable.GetDetailTable(billtype);
        }
        /// <summary>
        /// Hand-made mode (3) has no source bill checks. Each row must have a non-zero quantity and
        /// must fill in discount price, discount total, tax, tax price, tax money and tax total,
        /// checked in that order. Only the first missing field is reported, with its column key.
        /// Except for the quantity, a zero value is accepted.
        /// </summary>
        private List<ValidationResult> HandMadeDetailsValidate(IDbContext dbContext, Bill_InvoiceIndexInput entity)
        {
            var result = new List<ValidationResult>();
            var gridName = "grid";

            if (entity.MakeOutMode != 3)
                return null;

            List<Bill_InvoiceWithHandMadeDetails> details = entity.HandMadeDetails;
            if (details == null || details.Count <= 0)
            {
                // An empty or missing hand-made list is reported against row 1 of the grid.
                return result.AddErrorWithGrid($"按手工开票情况下，明细行不允许为空！", gridName, 1);
            }
            foreach (var item in details)
            {
                var rowIndex = item.__RowIndex + 1;
                // The quantity is the only field where zero is rejected as well as null.
                if (item.MQty == null || item.MQty == decimal.Zero)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写开票数量或开票数量为零！", gridName, rowIndex, "mqty");
                }
                if (item.NMDiscountPrice == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写折后单价！", gridName, rowIndex, "nmdiscountprice");
                }
                if (item.NDiscountTotal == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写折后金额！", gridName, rowIndex, "ndiscounttotal");
                }
                if (item.Tax == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写税率！", gridName, rowIndex, "tax");
                }
                if (item.NMTaxPrice == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写含税单价！", gridName, rowIndex, "nmtaxprice");
                }
                if (item.NTaxMoney == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写税额！", gridName, rowIndex, "ntaxmoney");
                }
                if (item.NTaxTotal == null)
                {
                    return result.AddErrorWithGrid($"按手工开票情况下，单据表体第{rowIndex}行没有填写价税合计！", gridName, rowIndex, "ntaxtotal");
                }
                //商品是否存在
                var result1= PTypeValidator.Validate(dbContext, item.PID, rowIndex, item.FullName, "usercode", "开票商品");
                if (result1.HasError())
                    return result1.WithGrid(gridName, rowIndex);
            }

            // Null means every hand-made row passed, and Validate goes on to the next check.
            return null;
        }

    }
}
