/*
 * Checks that each detail row's source bill can still be invoiced when an invoice is made out by
 * whole bill. For every row it builds three SQL fragments against the source bill's header table.
 * It then runs them as three combined queries in order: the source exists, the source is not
 * stopped, and the source's bid and cid equal the invoice's. The first failing check returns one
 * error that points at that row of the bill grid. If all checks pass, or the mode is not by whole
 * bill, the method returns null rather than an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Entitys.GatheringBill;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation
{
    /// <summary>
    /// 按整单开票
    /// </summary>
    public class InvoiceBillWithBillValidator : IInvoiceBillCheck
    {
        private readonly Bill_InvoiceIndexInput input;
        private readonly IDbContext dbContext;
        private string gridBillName = "gridbill";
        public InvoiceBillWithBillValidator(IDbContext dbContext, Bill_InvoiceIndexInput input)
        {
            this.dbContext = dbContext;
            this.input = input;
        }
        public List<ValidationResult> CheckSourceBillIsStop()
        {
            List<ValidationResult> lstResults = new List<ValidationResult>();
            // Null here means the check does not apply, not that it failed.
            if (input.MakeOutMode != (int)Invoice_MakeOutMode.BillIndex) return null;

            if (input.Details == null || input.Details.Count <= 0)
            {
                // An empty detail list is reported against row 1 of the grid.
                return lstResults.AddError("按整单开票情况下，单据明细行不存在！", 1,
                            "ninvoicemoney").WithGrid(gridBillName, 1);
            }

            IList<string> stoplist = new List<string>();//停开票
            IList<string> exists = new List<string>();//存在
            IList<string> checkhead = new List<string>();//结算单位币别

            input.Details.ForEach(action =>
            {
                // The header table is chosen per row from that row's source bill type, so one
                // combined query may span several tables.
                var indexTable = BillTypeExtensions.ToBillType(action.FromBillType).GetIndexTable();//表头过程
                // Row numbers are __RowIndex + 1, so a row with __RowIndex 2 is reported as row 3.
                stoplist.Add(
                    $" SELECT {action.__RowIndex + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = {action.FromBillType} AND isinvoicestop = 1");
                // count(1) without GROUP BY always yields one row, so a source bill that is
                // absent, red word or draft gives rcount 0 instead of no row.
                exists.Add(
                    $" SELECT count(1) as rcount, {action.__RowIndex + 1} as rowindex FROM [{indexTable}]  WHERE redword=0 AND draft=0 AND  billnumberid = {action.FromBillNumberID} AND billtype = {action.FromBillType}  ");
                checkhead.Add(
                    $" SELECT {action.__RowIndex + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = {action.FromBillType} AND (bid<>{input.BID} OR  cid<>{input.CID})");
            });

            StringBuilder sbexists = new StringBuilder();
            sbexists.Append(" SELECT TOP 1 * FROM (  ");
            sbexists.Append(string.Join(" UNION ALL ", exists));
            // Filtering on rcount = 0 and taking TOP 1 yields one row whose source was not found,
            // or nothing when every source was found.
            sbexists.Append(" ) as dt WHERE dt.rcount=0 ");
            var existsRow = dbContext.SelectFirstRow(sbexists.ToString(), null, dbContext.Transaction);
            if (existsRow != null)
            {
                // A missing rowindex value falls back to -1, which skips the error.
                var rowIndex = existsRow.GetValue<int>("rowindex", -1);
                if (rowIndex >= 0)
                {
                    return lstResults.AddError($"按整单开票情况下，单据第{rowIndex}行表体引用的源单不存在！", rowIndex,
                        "ninvoicemoney").WithGrid(gridBillName, rowIndex);
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT TOP 1 rowindex,billcode FROM( ");
            sb.Append(string.Join(" UNION ", stoplist));
            sb.Append(" ) as dt ");
            var row = dbContext.SelectFirstRow(sb.ToString(), null, dbContext.Transaction);
            if (row != null)
            {
                var rowIndex = row.GetValue<int>("rowindex", -1);
                if (rowIndex >= 0)
                {
                    var b = row.GetValue<string>("billcode", "");
                    return lstResults.AddError($"按整单开票情况下，单据第{rowIndex}行表体引用的源单【{b}】已停止开票！", rowIndex,
                            "ninvoicemoney").WithGrid(gridBillName, rowIndex);
                }
            }
            //---------表头过程
            StringBuilder sbcheckhead = new StringBuilder();
            sbcheckhead.Append("SELECT TOP 1 rowindex,billcode FROM( ");
            sbcheckhead.Append(string.Join(" UNION ", checkhead));
            sbcheckhead.Append(" ) as dt ");
            var checkheadrow = dbContext.SelectFirstRow(sbcheckhead.ToString(), null, dbContext.Transaction);
            if (checkheadrow != null)
            {
                var rowIndex = checkheadrow.GetValue<int>("rowindex", -1);
                if (rowIndex >= 0)
                {
                    var b = checkheadrow.GetValue<string>("billcode", "");
                    return lstResults.AddError($"按整单开票情况下，单据第{rowIndex}行表体引用的源单【{b}】的结算单位/币种与发票的不一致！", rowIndex,
                            "ninvoicemoney").WithGrid(gridBillName, rowIndex);
                }
            }

            return null;
        }
    }
}
