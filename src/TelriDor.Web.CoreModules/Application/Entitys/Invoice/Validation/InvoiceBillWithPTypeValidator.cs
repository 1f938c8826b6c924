/*
 * Checks that each goods row's source can still be invoiced when an invoice is made out by goods
 * detail. For every row it builds three SQL fragments and runs them as three combined queries in
 * order. The queries check that the referenced source detail line exists, that the source bill is
 * not stopped for invoicing, and that the source bill's bid and cid equal the invoice's. The first
 * failure returns one error on that row of the goods grid. When all checks pass, or the mode is
 * not by goods detail, the result is null.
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
    /// 按商品明细开票
    /// </summary>
    public class InvoiceBillWithPTypeValidator : IInvoiceBillCheck
    {
        private readonly Bill_InvoiceIndexInput input;
        private readonly IDbContext dbContext;
        private string gridPtypeName = "gridgoods";
        public InvoiceBillWithPTypeValidator(IDbContext dbContext, Bill_InvoiceIndexInput input)
        {
            this.dbContext = dbContext;
            this.input = input;
        }
        public List<ValidationResult> CheckSourceBillIsStop()
        {
            List<ValidationResult> lstResults = new List<ValidationResult>();
            // Null signals that the check does not apply to this make-out mode.
            if (input.MakeOutMode != (int)Invoice_MakeOutMode.BillDetail) return null;

            if (input.PtypeDetails == null || input.PtypeDetails.Count <= 0)
            {
                // An empty goods list is reported against row 1.
                return lstResults.AddError("按商品明细开票情况下，单据明细行不存在！", 1,
                            "invoicemqty").WithGrid(gridPtypeName, 1);
            }


            IList<string> stoplist = new List<string>();//停开票
            IList<string> exists = new List<string>();//存在
            IList<string> checkhead = new List<string>();//结算单位币别
            // For these two source bill types the existence check reads the table from
            // GetDetailTable2; every other type uses GetDetailTable.
            BillType[] Detail2Table = new BillType[] { BillType.NEW_TC_BILL_VCHTYPE, BillType.PICKBILL_VCHTYPE };
            input.PtypeDetails.ForEach(action =>
            {
                var indexTable = action.FromBillType.ToBillType().GetIndexTable();//表头过程
                // Example: a row whose FromBillType converts to PICKBILL_VCHTYPE is found in the
                // list, IndexOf returns 0 or more, and GetDetailTable2 is used.
                var detailTable = (Detail2Table.ToList().IndexOf(action.FromBillType.ToBillType()) >= 0) ? action.FromBillType.ToBillType().GetDetailTable2() : action.FromBillType.ToBillType().GetDetailTable();


                stoplist.Add(
                    $" SELECT {action.__RowIndex + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = {action.FromBillType} AND isinvoicestop = 1");
                // Unlike the whole-bill check, existence is tested on the single source detail
                // line by a.ID = FromBillID, while the stop and unit checks read the header table.
                // count(1) still returns one row per fragment, with rcount 0 when the line is
                // absent, red word or draft.
                exists.Add(
                    $" SELECT count(1) as rcount, {action.__RowIndex + 1} as rowindex FROM [{detailTable}]  a  WHERE a.redword=0 AND a.draft=0 AND  a.billnumberid = {action.FromBillNumberID} AND a.billtype = {action.FromBillType} AND a.ID={action.FromBillID} ");
                checkhead.Add(
                    $" SELECT {action.__RowIndex + 1} as rowindex,billcode  FROM [{indexTable}]  WHERE billnumberid = {action.FromBillNumberID} AND billtype = {action.FromBillType} AND (bid<>{input.BID} OR  cid<>{input.CID})");
            });

            StringBuilder sbexists = new StringBuilder();
            sbexists.Append(" SELECT TOP 1 * FROM ( ");
            sbexists.Append(string.Join(" UNION ALL ", exists));
            // Keeping only rcount = 0 and taking TOP 1 gives one row whose source line was not
            // found, or no row when all of them exist.
            sbexists.Append(" ) as dt WHERE dt.rcount=0 ");
            var existsRow = dbContext.SelectFirstRow(sbexists.ToString(), null, dbContext.Transaction);
            if (existsRow != null)
            {
                var rowIndex = existsRow.GetValue<int>("rowindex", -1);
                if (rowIndex >= 0)
                {
                    return lstResults.AddError($"按商品明细开票情况下，单据第{rowIndex}行表体引用的源单不存在！", rowIndex,
                        "invoicemqty").WithGrid(gridPtypeName, rowIndex);
                }
            }



            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT TOP 1 rowindex,billcode FROM( ");
            sb.Append(string.Join(" UNION ", stoplist));
            sb.Append(" ) as dt");
            var row = dbContext.SelectFirstRow(sb.ToString(), null, dbContext.Transaction);
            if (row != null)
            {
                // rowindex falls back to -1 when absent, which skips the error; the reported
                // number is __RowIndex + 1, so __RowIndex 4 shows as row 5.
                var rowIndex = row.GetValue<int>("rowindex", -1);
                if (rowIndex >= 0)
                {
                    var b = row.GetValue<string>("billcode", "");
                    return lstResults.AddError($"按商品明细开票情况下，单据第{rowIndex}行表体引用的源单【{b}】已停止开票！", rowIndex,
                                "invoicemqty").WithGrid(gridPtypeName, rowIndex);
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
                    return lstResults.AddError($"按商品明细开票情况下，单据第{rowIndex}行表体引用的源单【{b}】的结算单位/币种与发票的不一致！", rowIndex,
                        "ninvoicemoney").WithGrid(gridPtypeName, rowIndex);
                }
            }

            return null;
        }
    }
}
