#region using

using System;
using System.Linq;
using System.Collections.Generic;
using Tallenex.Model;
using Models;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Business.Core.Extension;



#endregion

namespace Tallenex.Business.TypeS.Cashier.Business
{
    public partial class CashierAccountiTeconciliationItemService: ICashierAccountiTeconciliationItemService
    {

        private void CheckDbProcess(List<long> listJournalUpdate, List<long> listVouceherUpdate, int checkType)
        {
            DateTime dateId = DateTime.Now;
            // Keeps only the calendar date, so every row in one call gets the same check date with
            // no time part, e.g. 14:35 becomes midnight of today.
            DateTime dt = new DateTime(dateId.Year, dateId.Month, dateId.Day);
            // An empty id list skips the update, so no statement with an empty Contains filter is
            // sent.
            if (listJournalUpdate.Any())
            {
                DbManger.BizDb.Updateable<Ac_Bill_Cashier_Journal_Db>().SetColumns(p => p.CashierCheckState == checkType).SetColumns(p => p.CashierCheckDate == dt).Where(p => listJournalUpdate.Contains(p.Id)).ExecuteCommand();
            }
            if (listVouceherUpdate.Any())
            {
                // Voucher lines are not updated in place; each id gets a new check row with a
                // fresh id, so checking the same line twice adds a second row.
                List<Ac_Bill_Voucher_Cashier_Db> listInsert = new List<Ac_Bill_Voucher_Cashier_Db>(listVouceherUpdate.Count);
                foreach (long voucherId in listVouceherUpdate)
                {
                    listInsert.Add(new Ac_Bill_Voucher_Cashier_Db()
                    {
                        Id = IdTools.NextId(),
                        VoucherItemId = voucherId,
                        CashierCheckDate = dt,
                        CashierCheckState = checkType
                    });
                }
                DbManger.InsertableList(listInsert);
            }
        }

        public ObjResult<bool> CancelCheck(long[] journaIds, long[] voucherItemIds)
        {
            return CancleCheckDbProcess(journaIds, voucherItemIds, true);
        }


        /// <summary>
        /// 查询现金日记账列表
        /// </summary>
        public List<CashierAccountiTeconciliationItemJournaDto> GetJournaList(CashierAccountiTeconciliationItemQueryParams par)
        {
            List<CashierAccountiTeconciliationItemJournaDto> list =
                DbManger
                    .Queryable<Ac_Bill_Cashier_Journal_Db>()
                    .LeftJoin<Ac_Bill_Voucher_Index_Db>((m, voucher) => m.VoucherId == voucher.Id)
                    .Where(m => m.Caid == par.Caid && m.BusinessDate >= par.DateStart && m.BusinessDate <= par.DateEnd)
                    .WhereIF(par.Cid != 9999, m => m.Cid == par.Cid)
                    .WhereIF(!par.IncludeCheckBill, m => m.CashierCheckState == 0)
                    .Select((m, voucher) => new CashierAccountiTeconciliationItemJournaDto
                    {
                        Id = m.Id,
                        CashierCheckState = m.CashierCheckState,
                        BusinessDate = m.BusinessDate,
                        Remark = m.Remark,
                        BorrowTotalY = m.BorrowTotalY,
                        LoanTotalY = m.LoanTotalY,
                        Cid = m.Cid,
                        Rate = m.Rate,
                        CashierCheckDate = m.CashierCheckDate,
                        BorrowTotal = m.BorrowTotal,
                        LoanTotal = m.LoanTotal,
                        Aid = m.Aid,
                        Bid = m.Bid,
                        Eid = m.Eid,
                        Did = m.Did,
                        SettlementType = m.SettlementType,
                        SettlementNo = m.SettlementNo,
                        SettlementDate = m.SettlementDate,
                        Comment = m.Comment,
                        VoucherNo = voucher.VoucherNo,
                        VoucherType = voucher.Type
                    }).ToList();
            // With no rows, the name lookups are skipped.
            if (list.Count == 0) return list;
            string[] VoucherType = {"", "记", "收", "付", "转"};
            list.ForEach(x =>
            {
                // VoucherType indexes the prefix table, so it must be 0 to 4; 0 gives an empty
                // prefix, and any other value throws. For example type 2 and number 15 give the
                // prefix "收" followed by "_15".
                if (x.VoucherNo > 0) x.VoucherNoStr = $"{VoucherType[x.VoucherType]}_{x.VoucherNo}";
                if (x.CashierCheckDate != null) x.CashierCheckDateStr = x.CashierCheckDate.Value.Format("yyyy-MM-dd");
                if (x.SettlementDate != null) x.SettlementDateStr = x.SettlementDate.Value.Format("yyyy-MM-dd");
            });
       
            list.SetFullName(p => p.Aid, p => p.Afullname, BasType.Currency);
            list.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            list.SetFullName(p => p.Eid, p => p.Efullname, BasType.Empl);
            list.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Business);
            // Sorting runs last, after names are filled, and returns a new list ordered by
            // business date.
            return list.OrderBy(p => p.BusinessDate).ToList();
        }

    }
}
