/*
 * Builds voucher rows for bills in Bill_ARAPIndex in four ordered steps: payable rows,
 * detail-account rows, a UserCode 6603 row for PreferenceMoney, and a final change to the first
 * row's totals. The payable step picks its path by SettleStyle, and SpecialProcessingTotal must
 * run last because it changes rows built earlier.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using SqlSugar;
using System.Data;
using System.Linq;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;
using static System.DbManger;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Pay
{
    public class PayOutBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemIndexAtypeProcess;
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
            // This must stay last because it edits the row already at detailsModel[0], and it does
            // nothing when there are no rows.
            TemplateOrder += SpecialProcessingTotal;
        }

        /// <summary>
        /// Books one UserCode 220201 row per bill at TotalMoney plus PreferenceMoney. It reads
        /// whichever bills voucherInfo holds at the time, and the new path relies on that when it
        /// narrows the list.
        /// </summary>
        void ItemIndexBtypeProcessOld()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "220201",
                NSqlText = "main.NTotalMoney + main.NPreferenceMoney",
                SqlText = "main.TotalMoney + main.PreferenceMoney"
            };
            QueryUtilis.ProcessForOneTable(this, config, line, "Bill_ARAPIndex");
        }
        protected override void ItemIndexAtypeProcess()
        {
            // Checks whether any selected bill has SettleStyle 1. A result of 0 sends every bill
            // down the old path with one row per bill.
            if (Ado.GetInt(string.Format(@"select top 1 1 SettleStyle from Bill_ARAPIndex where  BillNumberId in ({0}) and SettleStyle = 1", voucherInfo.BillNumberIdStr)) == 0)
            {
                ItemIndexBtypeProcessOld();
                return;
            }
            ItemIndexBtypeProcessNew();
        }
        void ItemIndexBtypeProcessNew()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            LineDbConfig line = new LineDbConfig()
            {
                UserCode = "220201",
                mainTableName = "Bill_ARAPIndex",
                detailTableName = "Bill_CompleteTotal",
                SqlText = "detail.CompleteTotal",
                NSqlText = "detail.NCompleteTotal"
            };
            // The last argument tells the two payable rows apart: 0 goes with 220201 and 1 goes
            // with 220202. The same line object is reused, so UserCode must be changed between the
            // two calls.
            QueryUtilis.ProcessPayableValue(this, config, line, 0);
            line.UserCode = "220202";
            QueryUtilis.ProcessPayableValue(this, config, line, 1);
            // Bills with SettleStyle 0 also get the old whole-bill row. When there are no such
            // bills, the method ends here and no merging is done.
            DataTable dt = Ado.GetDataTable(string.Format(@"select BillNumberId  from Bill_ARAPIndex where  BillNumberId in ({0}) and SettleStyle = 0", voucherInfo.BillNumberIdStr));
            if (dt == null || dt.Rows.Count == 0)
            {
                return;
            }
            // voucherInfo is shared with the later steps, so the full bill list is saved here and
            // put back at the end.
            var allBillNumberIds = voucherInfo.BillNumberIds;
            voucherInfo.BillNumberIds = dt.AsEnumerable().Select(row => row.Field<long>("BillNumberId")).ToList();
            voucherInfo.BillNumberIdStr = string.Join(",", voucherInfo.BillNumberIds);
            ItemIndexBtypeProcessOld();
            // Merges rows that match on Sid, Aid, Bid, Did, Eid, Cid and Rate and adds up their
            // Total and BorrowTotal, so rows of 300 and 200 become one row of 500. Each merged row
            // takes indexModel.Comment, and no other field is copied. GroupBy keeps the order in
            // which keys first appear.
            detailsModel = detailsModel.GroupBy(p => new { p.Sid, p.Aid, p.Bid, p.Did, p.Eid, p.Cid, p.Rate }).Select(x => new Models.Ac_Bill_Voucher_Item_Db()
            {
                Sid = x.Key.Sid,
                Aid = x.Key.Aid,
                Bid = x.Key.Bid,
                Did = x.Key.Did,
                Eid = x.Key.Eid,
                Cid = x.Key.Cid,
                Rate = x.Key.Rate,
                Total = x.Sum(t => t.Total),
                BorrowTotal = x.Sum(t => t.BorrowTotal),
                Comment = indexModel.Comment
            }).ToList();
            voucherInfo.BillNumberIds = allBillNumberIds;
            voucherInfo.BillNumberIdStr = string.Join(",", voucherInfo.BillNumberIds);
        }
        protected override void ItemDetailAccountProcess()
        {
            //说明：凭证的造单，可配置的，自动生成明细科目相关的行分录
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForPay(this, config, list);
        }
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "6603",
                NSqlText = "main.NPreferenceMoney",
                SqlText = "main.PreferenceMoney"
            };
            QueryUtilis.ProcessForOneTable(this, config, line,"Bill_ARAPIndex");
        }
        void SpecialProcessingTotal()
        {
            // Looks at bills whose SettleStyle is not 0 and that have Bill_CompleteTotal rows. For
            // each one it takes TotalMoney, less its summed CompleteTotal, plus PreferenceMoney,
            // skips results of 0, and adds the rest together, so 1000 - 800 + 50 gives 250.
            LineData data = Ado.SqlQuerySingle<LineData>(string.Format(@"select  sum(A.TotalMoney-B.CompleteTotal+A.PreferenceMoney )AS Total,sum(A.NTotalMoney-B.NCompleteTotal+A.NPreferenceMoney) AS NTotal from Bill_ARAPIndex A
INNER JOIN (select MoneyBillNumberID,SUM(CompleteTotal) CompleteTotal,SUM(NCompleteTotal) NCompleteTotal 
from Bill_CompleteTotal GROUP BY  MoneyBillNumberID) B ON B.MoneyBillNumberID=A.BillNumberId 
where a.BillNumberId in ({0}) and A.SettleStyle<>0 AND A.TotalMoney-B.CompleteTotal+A.PreferenceMoney<>0", voucherInfo.BillNumberIdStr));
            if (data == null || detailsModel.Count == 0)
            {
                return;
            }
            // The N sum goes into Total and the plain sum goes into BorrowTotal.
            detailsModel[0].Total = detailsModel[0].Total + data.NTotal;
            detailsModel[0].BorrowTotal = detailsModel[0].BorrowTotal + data.Total;
        }
    }
}
