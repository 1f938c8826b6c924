/*
 * Saves, edits and deletes cashier journal entries, and also raises vouchers and mirrored cashier
 * entries from them. The fields userId, sid and caid are set by the public methods before the
 * private helpers run, and CreateCashierJournal reads caid and userId from them. After the main
 * database write, Add, Modify and BatchCreateVoucher pass their rows to AutoCreateVoucher inside
 * CustomTry.Execute. Add also passes its rows to CreateCashierJournal, which writes a mirrored
 * entry with the debit and credit sides swapped into each counterpart cashier account.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.Core.Bill;
using System.Collections.Concurrent;
using Ac.Model.Enum.Voucher;

namespace Ac.Business.TypeS.Cashier.Business
{
    public partial class CashierJournalEditService : ICashierJournalEditService
    {
        /// <summary>
        /// These fields are shared between the public methods and the helpers, and each call
        /// overwrites them.
        /// </summary>
        int userId;
        int sid;
        long caid;

        /// <summary>
        /// parList must not be empty, because the first element supplies sid and caid for the whole
        /// batch.
        /// </summary>
        public ObjResult<bool> Add(bool isCreateBill, List<Ac_Bill_Cashier_Journal_Dto> parList)
        {
            var list = parList.MappingList<Ac_Bill_Cashier_Journal_Db>();
            //添加附加填充属性，最好调用DbExtension扩展方法
            ObjResult<bool> result = new ObjResult<bool>(true);
            userId = LoginUserInfo.UserID;
            sid = parList[0].Sid;
            caid = parList[0].Caid;
            // One Mid value is shared by every row inserted in this call.
            long mid = IdTools.NextId();
            list.AddFill(row =>
            {
                row.Mid = mid;
                // Null text fields are stored as empty strings.
                row.SettlementNo = row.SettlementNo ?? string.Empty;
                row.Remark = row.Remark ?? string.Empty;
                row.Comment = row.Comment ?? string.Empty;
                row.SourceType = 1;  //出纳自制日记账
                row.CreateId = userId;
                row.CashierCheckState = 0;
                row.CashierCheckDate = null;
                row.AccountCheckState = 0;
                row.AccountCheckDate = null;
            });
            // If the insert fails, the error is logged and rethrown, so the error result is never
            // returned and no voucher or mirrored entry is made.
            try
            {
                DbManger.InsertableList(list);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, null);
                result = new ObjResult<bool>(ex.Message);
                throw;
            }

            CustomTry.Execute(() =>
            {
                AutoCreateVoucher(list);
                //判断是否生成出纳账
                if (isCreateBill)
                {
                    //生成出纳账，查询此凭证类别，根据出纳账科目配置，双方出纳金额信息
                    CreateCashierJournal(list);
                }
            });
            return result;
        }

        public ObjResult<bool> Modify(Ac_Bill_Cashier_Journal_Dto par)
        {
            if (DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Any(p => p.Id == par.Id) == false)
            {
                return ObjResult<bool>.Error("当前记录不存在！");
            }
            var model = par.Mapping<Ac_Bill_Cashier_Journal_Db>();
            // Every edit resets both check states to unchecked, so saving a row clears its
            // reconciliation marks.
            model.EditFill();
            model.ModifyId = LoginUserInfo.UserID;
            model.SettlementNo = model.SettlementNo ?? string.Empty;
            model.Remark = model.Remark ?? string.Empty;
            model.Comment = model.Comment ?? string.Empty;
            model.CashierCheckState = 0;
            model.CashierCheckDate = null;
            model.AccountCheckState = 0;
            model.AccountCheckDate = null;
            DbManger.Updateable(model);
            // caid is set here for the helper state.
            sid = model.Sid;
            caid = model.Caid;
            //修改自制票或者虚拟账的时候，判断是否生成凭证
            if (model.SourceType == 1 || model.SourceType == 7)
            {
                // A voucher is raised only for a row flagged for one that has none yet and that
                // carries an Aid above zero.
                if (model.VoucherId == 0 && model.IsCreateVoucher == 1 && model.Aid > 0)
                {
                    CustomTry.Execute(() =>
                    {
                        AutoCreateVoucher(new List<Ac_Bill_Cashier_Journal_Db> { model });
                    });
                }
            }
            return new ObjResult<bool>(true);
        }

        public ObjResult<bool> CheckAtype(int[] atypeIdArray)
        {
            // Returns false without querying when the array is null or empty. Otherwise it returns
            // true if any cashier account that is not stopped has one of the given Aid values.
            if (atypeIdArray == null || atypeIdArray.Length == 0)
            {
                return new ObjResult<bool>(false);
            }
            return new ObjResult<bool>(DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Any(p => atypeIdArray.Contains(p.Aid) && p.IsStop == false));
        }

        /// <summary>
        /// 创建出纳账
        /// </summary>
        /// <param name="list"></param>
        private void CreateCashierJournal(List<Ac_Bill_Cashier_Journal_Db> list)
        {
            //根据科目id获取账户id
            var sql = DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(p => list.Where(s => s.Aid > 0).Select(s => s.Aid).Distinct().Contains(p.Aid) && p.IsStop == false)
                .Select(p => new Ac_Bas_Cashier_Account_Db { Id = p.Id, Aid = p.Aid }).ToList();
            // Maps each Aid to its cashier account Id. ToDictionary throws if two accounts that
            // are not stopped share an Aid.
            Dictionary<int, long> dicAtype = sql.ToDictionary(p => p.Aid, p => p.Id);
            // Only entries whose Aid belongs to a cashier account get a mirrored entry.
            List<Ac_Bill_Cashier_Journal_Db> cashierList = list.Where(p => dicAtype.Keys.Contains(p.Aid)).MappingList<Ac_Bill_Cashier_Journal_Db>();
            // Looks up the Aid of account caid. First throws if no such account exists.
            int currentAid = DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Where(p => p.Id == caid).Select(p => p.Aid).First();
            if (userId == 0)
            {
                userId = LoginUserInfo.UserID;
            }
            foreach (var item in cashierList)
            {
                // JournalId points back to the source entry's Id, and the mirrored row gets a new
                // Id, SourceType 6 and no voucher flag.
                item.JournalId = item.Id;
                item.Id = IdTools.NextId();
                item.Mid = 0;
                item.SourceType = 6;
                item.IsCreateVoucher = 0;
                item.CreateId = userId;
                // The account sides are exchanged. The row moves to the counterpart account, and
                // its Aid becomes the one of the account the entry was entered in.
                item.Caid = dicAtype[item.Aid];
                item.Aid = currentAid;
                // The debit and credit sides are swapped. For example, BorrowTotalY 100 with
                // LoanTotalY 0 becomes LoanTotalY 100 with BorrowTotalY 0. When BorrowTotalY is
                // zero, the loan amounts move to the borrow side instead.
                if (item.BorrowTotalY != 0)
                {
                    item.LoanTotalY = item.BorrowTotalY;
                    item.LoanTotal = item.BorrowTotal;
                    item.BorrowTotalY = 0;
                    item.BorrowTotal = 0;
                }
                else
                {
                    item.BorrowTotalY = item.LoanTotalY;
                    item.BorrowTotal = item.LoanTotal;
                    item.LoanTotalY = 0;
                    item.LoanTotal = 0;
                }
            }
            DbManger.InsertableList(cashierList);
        }

        public ObjResult<bool> Delete(long[] id)
        {
            // Only rows dated on or after the current cashier start date are deleted. The result
            // is true when at least one row was removed.
            return new ObjResult<bool>(DbManger.Deleteable<Ac_Bill_Cashier_Journal_Db>(p => id.Contains(p.Id) && p.BusinessDate >= PeriodService.CurrentCashierStartDate(2)) > 0);
        }

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ObjResult<bool> BatchCreateVoucher(long[] ids)
        {
            // Candidates are rows of source type 1 or 7 that have no voucher yet and an Aid above
            // zero.
            var list = DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Where(p => ids.Contains(p.Id) && (p.SourceType == 1
             || p.SourceType == 7)
            && p.VoucherId == 0 && p.Aid > 0).ToList();
            if (list.Count == 0)
            {
                return ObjResult<bool>.Error("没有满足生成凭证的日记账！");
            }
            userId = LoginUserInfo.UserID;
            sid = 2;
            caid = list[0].Caid;
            list.ForEach(x =>
            {
                // The flag is set only on the loaded objects, so that the filter in
                // AutoCreateVoucher keeps every candidate. It is not written back here.
                x.IsCreateVoucher = 1;
            });
            CustomTry.Execute(() =>
            {
                AutoCreateVoucher(list);
            });
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 日记账自动生成凭证: the entries marked for a voucher, with an account and no voucher yet,
        /// each made into its own voucher.
        /// </summary>
        private void AutoCreateVoucher(List<Ac_Bill_Cashier_Journal_Db> list)
        {
            // Only entries flagged for a voucher, without one yet and with an Aid above zero are
            // passed on. If none remain, the method does nothing.
            var ids = list.Where(p => p.IsCreateVoucher == 1 && p.VoucherId == 0 && p.Aid > 0).Select(p => p.Id).ToArray();
            if (ids.Length == 0)
            {
                return;
            }
            // Hands the selected Ids to the batch voucher service with the summary type 按单生成.
            new JournalBatchCreateVoucherService().JournalBatchCreateVoucher(ids, JournalCreateVoucherSummaryType.按单生成);
        }
    }
}
