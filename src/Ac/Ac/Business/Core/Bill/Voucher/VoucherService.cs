/*
 * Runs the voucher lifecycle operations and builds account display names. UpdateStatus and
 * BookOrRed load a voucher header and check its BillState, ReviewedState, SignState, RedState,
 * source type and date against the current period and the cached financial settings. They then
 * either return a refusal message or write one set of columns, and null means success.
 * DeleteVoucher and DeleteVoucherMore write an operation log, then remove headers, lines,
 * relations and attachments in one transaction, and afterwards clear distribution rows and cashier
 * journal links through the private helpers. GetAccountFullName and GetAccountFullNames join
 * ancestor names taken from five-character TypeId prefixes, and VoucherItemFullNameProcess applies
 * the batched version to voucher lines.
 */
using Ac.Business.Core.Sys;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Model;
using Ac.Model.BaseInfo;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Accounting;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Model.Asset;
using Ac.Model.Cashier.Bill;

namespace Ac.Business.Core.Bill.Voucher
{
    /// <summary>
    /// Holds no fields. Each call reads the login user from LoginUserInfo and the settings from
    /// CacheFinancialParameterSetting when it runs, so a settings change applies to the next call.
    /// </summary>
    public class VoucherService
    {
        /// <summary>
        /// Each case either queues a column set on the shared updateable or returns a message right
        /// away. Only the ExecuteCommand after the switch writes to the database, so any refusal
        /// leaves the row unchanged.
        /// </summary>
        public string UpdateStatus(VoucherOperation operation, long id)
        {
            // A missing id is caught before any rule reads bill fields.
            var bill = DbManger.GetModelById<Ac_Bill_Voucher_Index_Db>(id);
            if (bill == null)
            {
                return "凭证不存在，请检查！";
            }
            // One updateable serves every case. A case that returns early never reaches
            // ExecuteCommand, so a queued column set is thrown away with it.
            var updateable = DbManger.Updateable<Ac_Bill_Voucher_Index_Db>();
            // The same user and timestamp go into whichever Id and Date pair the case sets.
            var userid = LoginUserInfo.UserID;
            var date = DateTime.Now;
            switch (operation)
            {
                // Marking an error moves a Draft voucher to Error and records who marked it and
                // when.
                case VoucherOperation.Error:
                    if (bill.BillState == BillState.Draft)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Error, ErrorDate = date, ErrorId = userid });
                    }
                    else
                    {
                        return "凭证状态为草稿状态才能标错，请检查！";
                    }
                    break;
                case VoucherOperation.ErrorCancel:
                    if (bill.BillState == BillState.Error)
                    {
                        // Cancelling clears the marker by writing a null date and 0 as the user
                        // id.
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Draft, ErrorDate = null, ErrorId = 0 });
                    }
                    else
                    {
                        return "凭证状态为标错状态才能取消标错，请检查！";
                    }
                    break;
                // The source-type check runs before the state check, so a depreciation voucher
                // gets the depreciation message even when it is not Draft.
                case VoucherOperation.Discard:
                    // SourceType 6 marks generated depreciation vouchers, which cannot be voided.
                    if (bill.SourceType == (int)BillSourceType.Assets)
                    {
                        return "生成的折旧会计凭证不允许作废！";
                    }
                    if (bill.BillState == BillState.Draft)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Discard, DiscardDate = date, DiscardId = userid });
                    }
                    else
                    {
                        return "凭证状态为草稿状态才能作废，请检查！";
                    }
                    break;
                // Only a Discard voucher goes back to Draft, and the discard date and user are
                // cleared.
                case VoucherOperation.DiscardCancel:
                    if (bill.BillState == BillState.Discard)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Draft, DiscardDate = null, DiscardId = 0 });
                    }
                    else
                    {
                        return "凭证状态为作废状态才能取消作废，请检查！";
                    }
                    break;
                // The checks run in this order: self-review inside the Draft branch, then the
                // cashier signature, then the Draft state. Review changes only ReviewedState and
                // its stamp, and BillState stays Draft.
                case VoucherOperation.Reviewed:
                    if (bill.BillState == BillState.Draft)
                    {
                        // Reviewing your own voucher is only allowed when the financial setting
                        // permits it.
                        if (bill.CreateId == userid && !CacheFinancialParameterSetting.Data.AllowCreateId)
                        {
                            return "不允许凭证审核人与制单人相同，请检查！";
                        }
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { ReviewedState = BillReviewedState.Reviewe, ReviewedDate = date, ReviewedId = userid });
                    }

                    //收付款凭证必须出纳签字后才能审核（推导出：1.出纳签字激活 且是收付款凭证），
                    if (CacheFinancialParameterSetting.Data.PaymentSign)
                    {
                        // This is true when at least one line of this voucher posts to an account
                        // whose Type1 is 1 or 2. Because of the inner join, a line whose account
                        // row is missing is not counted.
                        var count2 = DbManger.Queryable<Ac_Bill_Voucher_Item_Db>()
                            .InnerJoin<Ac_Bas_Account_Db>((item, ac) => item.Aid == ac.Id && new int[] { 1, 2 }.Contains(ac.Type1))
                            .Any(item => item.Mid == bill.Id);
                        // The signature rule applies only when PaymentSign is on and such a line
                        // exists. For example, a Draft voucher with one matching line and
                        // SignState None is refused here, even though its columns were already
                        // queued.
                        if (count2 && bill.SignState == BillSignState.None)
                        {
                            return "收付款凭证必须出纳签字后才能审核，请检查！";
                        }
                    }

                    // A voucher that is not Draft still goes through the signature check first, so
                    // it can get the signature message instead of this one.
                    if (bill.BillState != BillState.Draft)
                    {
                        return "凭证状态为草稿状态才能审核，请检查！";
                    }
                    break;
                // Unreview checks the period first, then the posted-state rule, then requires
                // ReviewedState Reviewe.
                case VoucherOperation.ReviewedCancel:
                    // CachePeriod.GetData(2) is the current general-ledger period. Vouchers dated
                    // before its start cannot be unreviewed.
                    if (bill.BillDate < CachePeriod.GetData(2).FbeginData)
                    {
                        return "凭证所在会计期间小于当前会计期间，不能进行该操作，请检查！";
                    }

                    // Once posted, a voucher can be unreviewed only when review before posting is
                    // not required.
                    if (bill.BillState == BillState.Book && CacheFinancialParameterSetting.Data.VoucherBeforeAudit)
                    {
                        return "凭证状态为记账状态，不能反审核，请检查！";
                    }
                    // Review and unreview touch only ReviewedState, so BillState is never changed
                    // here.
                    if (bill.ReviewedState == BillReviewedState.Reviewe)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { ReviewedState = BillReviewedState.Draft, ReviewedDate = null, ReviewedId = 0 });
                    }
                    else
                    {
                        return "凭证状态为已审核状态才能反审核，请检查！";
                    }
                    break;
                // Signing needs only the Draft state and does not depend on review. It sets
                // SignState and its stamp.
                case VoucherOperation.Sign:
                    if (bill.BillState == BillState.Draft)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { SignState = BillSignState.Sign, SignDate = date, SignId = userid });
                    }
                    else
                    {
                        return "凭证状态为草稿状态才能签字，请检查！";
                    }
                    break;
                // Unlike unreview, cancelling a signature on a posted voucher is refused whatever
                // VoucherBeforeAudit is set to.
                case VoucherOperation.SignCancel:
                    if (bill.BillDate < CachePeriod.GetData(2).FbeginData)
                    {
                        return "凭证所在会计期间小于当前会计期间，不能进行该操作，请检查！";
                    }
                    if (bill.BillState == BillState.Book)
                    {
                        return "凭证状态为记账状态，不能取消签字，请检查！";
                    }
                    if (bill.SignState == BillSignState.Sign)
                    {
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { SignState = BillSignState.None, SignDate = null, SignId = 0 });
                    }
                    else
                    {
                        return "凭证状态为已签字状态才能取消签字，请检查！";
                    }
                    break;
                // Book, BookCancel and Red are handled by BookOrRed and end here with this
                // message.
                default:
                    return "参数不合法";
            }
            // A single update applies whichever column set the chosen case queued.
            updateable.Where(p => p.Id == id).ExecuteCommand();
            // Null tells the caller the update succeeded, and every non-null string is a refusal.
            return null;
        }

        /// <summary>
        /// Posting, unposting and red reversal all need the ledger to be opened for the login Sid.
        /// Book and BookCancel use the ExecuteCommand at the end, while Red commits its own
        /// transaction and returns early.
        /// </summary>
        public string BookOrRed(VoucherOperation operation, long id)
        {
            // This is checked before the voucher is loaded, so an unopened ledger gives this
            // message even for an id that does not exist.
            if (!PeriodService.IsAccountOpening(LoginUserInfo.Sid))
            {
                return "总账未开账，不能执行该操作！";
            }
            var bill = DbManger.GetModelById<Ac_Bill_Voucher_Index_Db>(id);
            if (bill == null)
            {
                return "凭证不存在，请检查！";
            }
            var updateable = DbManger.Updateable<Ac_Bill_Voucher_Index_Db>();
            var userid = LoginUserInfo.UserID;
            var date = DateTime.Now;
            // A Draft voucher posts whatever its review or sign state is, unless the
            // review-before-posting setting blocks an unreviewed one.
            if (operation == VoucherOperation.Book)
            {
                if (bill.BillState == BillState.Draft)
                {
                    // Posting needs a draft state. Review is required first only when the
                    // review-before-posting setting is on.
                    if (CacheFinancialParameterSetting.Data.VoucherBeforeAudit && (bill.ReviewedState == BillReviewedState.Draft))
                    {
                        return "凭证记账前必须审核，请检查！";
                    }


                    // Only BillState and the book stamp change, and ReviewedState and SignState
                    // keep their values.
                    updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Book, BookDate = date, BookId = userid });
                }
                else
                {
                    return "凭证状态为草稿、审核、签字、审核+签字的状态状态才能记账，请检查！";
                }
            }
            else if (operation == VoucherOperation.BookCancel)
            {
                // Vouchers dated before the current period start cannot be unposted.
                if (bill.BillDate < CachePeriod.GetData(2).FbeginData)
                {
                    return "凭证所在会计期间小于当前会计期间，不能进行该操作，请检查！";
                }
                // Unposting is refused once a voucher has been red-reversed, so the red pair stays
                // consistent.
                if (bill.BillState == BillState.Book && bill.RedState == BillRedState.None)
                {
                    // This restores Draft and clears the book stamp, which lets UpdateStatus
                    // change the voucher again.
                    updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { BillState = BillState.Draft, BookDate = null, BookId = 0 });
                }
                else
                {
                    return "反记账只能在已记账、未红冲状态下操作，请检查！";
                }
            }
            else if (operation == VoucherOperation.Red)
            {
                // Depreciation vouchers are refused before the period and state checks run.
                if (bill.SourceType == (int)BillSourceType.Assets)
                {
                    return "生成的折旧会计凭证不允许红冲！";
                }
                if (bill.BillDate < CachePeriod.GetData(2).FbeginData)
                {
                    return "只能针对凭证日期>=当前总账期间开始日期的凭证进行红冲！";
                }
                // Only a posted voucher that has not been reversed can be reversed. After this,
                // the original's RedState is Original, so a second Red is refused.
                if (bill.BillState == BillState.Book && bill.RedState == BillRedState.None)
                {
                    try
                    {
                        // The transaction covers the red header insert, the red lines insert and
                        // the update of the original, so all three are written or none are.
                        DbManger.BizDb.Ado.BeginTran();

                        // Queued here; the original voucher's red flag is written by
                        // ExecuteCommand inside the transaction, before CommitTran.
                        updateable.SetColumns(p => new Ac_Bill_Voucher_Index_Db() { RedState = BillRedState.Original, RedDate = date, RedId = userid });

                        // Reuses the loaded original row as the red voucher: it gets a new Id and
                        // is marked as already red. Its other fields are copied unchanged.
                        bill.Fill(x =>
                        {
                            // The new Id gives a separate voucher row. Its BillState stays Book as
                            // copied, and its date, number and comment are the original's.
                            x.Id = IdTools.NextId();
                            x.RedState = BillRedState.Red;
                            x.RedDate = date;
                            x.RedId = userid;
                        });
                        // Copies the original lines under the new voucher Id with quantity and
                        // amounts negated, so the two vouchers net to zero.
                        var redBillItems = DbManger.Queryable<Ac_Bill_Voucher_Item_Db>().Where(p => p.Mid == id).ToList();
                        redBillItems.ForEach(x =>
                        {
                            x.Id = IdTools.NextId();
                            x.Mid = bill.Id;
                            // For example, a line with Qty 2, Total 100, BorrowTotal 100 and
                            // LoanTotal 0 becomes Qty -2, Total -100, BorrowTotal -100 and
                            // LoanTotal 0.
                            x.Qty = -1 * x.Qty;
                            x.Total = -1 * x.Total;
                            x.BorrowTotal = -1 * x.BorrowTotal;
                            x.LoanTotal = -1 * x.LoanTotal;
                        });
                        // Inserts run inside the transaction; any exception rolls back both the
                        // red header and its lines.
                        DbManger.Insertable<Ac_Bill_Voucher_Index_Db>(bill);
                        DbManger.InsertableList<Ac_Bill_Voucher_Item_Db>(redBillItems);
                        // The original is filtered by the id argument, because bill.Id now holds
                        // the red voucher's new Id.
                        updateable.Where(p => p.Id == id).ExecuteCommand();

                        DbManger.BizDb.Ado.CommitTran();
                        // Returning here skips the ExecuteCommand at the end of the method, so the
                        // original is not updated twice.
                        return null;
                    }
                    catch (Exception ex)
                    {
                        // The exception text is returned instead of thrown, so callers see a
                        // failure only as a non-null string.
                        DbManger.BizDb.Ado.RollbackTran();
                        return $"红冲失败：{ex.Message}";
                    }
                }
                else
                {
                    return "红冲只能在已记账、未红冲状态下操作，请检查！";
                }
            }
            else
            {
                // Any operation other than Book, BookCancel or Red ends here without a write.
                return "参数不合法";
            }
            // Only Book and BookCancel reach this line, and each has queued exactly one column
            // set.
            updateable.Where(p => p.Id == id).ExecuteCommand();
            return null;
        }

        /// <summary>
        /// The state, source and period checks come first. The log, header, lines, relations and
        /// attachments are then removed inside one transaction. Distribution rows and cashier
        /// journal links are handled after the commit.
        /// </summary>
        public string DeleteVoucher(long id)
        {
            var bill = DbManger.GetModelById<Ac_Bill_Voucher_Index_Db>(id);
            if (bill == null)
            {
                return "凭证不存在，请检查！";
            }
            // Blocks deletion when a voucher is posted and not red-reversed, or is reviewed or
            // signed, unless it is posted and already red-reversed. A reviewed, posted and
            // red-reversed voucher passes this check.
            if (bill.BillState == BillState.Book && bill.RedState == BillRedState.None ||
                bill.ReviewedState == BillReviewedState.Reviewe || bill.SignState == BillSignState.Sign)
            {
                // Posted vouchers that were red-reversed, in either role, get past this gate. For
                // example, a reviewed posted voucher with RedState Original passes, while a
                // reviewed Draft voucher is refused.
                if (bill.BillState != BillState.Book || bill.RedState == BillRedState.None)
                {
                    return "凭证状态为草稿、标错、作废、未审核、未签字、过账且是红冲状态 状态下才能进行删除，请检查！";
                }

            }
            // The depreciation source check runs after the state check, so a depreciation voucher
            // can get either message.
            if (bill.SourceType == (int)BillSourceType.Assets)
            {
                return "生成的折旧会计凭证不允许删除，请检查！";
            }
            // This is the same period rule as the other operations, read here through
            // PeriodService.CurrentPeriod(2) instead of the cache.
            if (bill.BillDate < PeriodService.CurrentPeriod(2).FbeginData)
            {
                return "凭证所在会计期间小于当前会计期间，不能进行该操作，请检查！";
            }
            try
            {
                DbManger.BizDb.Ado.BeginTran();
                //记录删除日志
                DbManger.InsertableList<Ac_Bill_Operation_Log_Db>(BuildDeleteVoucherLog(id));
                DbManger.Deleteable<Ac_Bill_Voucher_Index_Db>(id);
                // Lines are matched by Mid and relations by VoucherId, the two columns that point
                // at the header.
                DbManger.Deleteable<Ac_Bill_Voucher_Item_Db>(p => p.Mid == id);
                DbManger.Deleteable<Ac_Bill_Voucher_Relation_Db>(p => p.VoucherId == id);

                //删除附件关联关系以及附件
                var attachmentService = new AttachmentService();
                // The attachment cleanup runs inside the transaction, so a failure there rolls
                // back the header and line deletes as well.
                attachmentService.DeleteRelated(id);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // The rollback covers only the work inside the transaction, and the result is
                // returned as a message instead of thrown.
                DbManger.BizDb.Ado.RollbackTran();
                return $"删除凭证异常：{ex.Message}";
            }
            //删除相关流转信息
            DeleteVoucherFlowDetail(id);

            //凭证删除现金日记账
            DeleteCashier(id);
            // Null means the delete succeeded.
            return null;
        }

        /// <summary>
        /// The ids are first narrowed to the vouchers that meet the delete rules, and any others
        /// are skipped without a message. The rest are deleted together with the same steps as
        /// DeleteVoucher.
        /// </summary>
        public string DeleteVoucherMore(long[] ids)
        {

            try
            {
                //允许单据状态
                //凭证处理
                var startData = PeriodService.CurrentPeriod(2).FbeginData;
                // First set: in-period, non-depreciation vouchers that are unreviewed and
                // unsigned, and are either unposted or posted and red-reversed.
                var deleteIds = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>()
                    .Where(t => ids.Contains(t.Id) &&
                        t.BillDate >= startData && (t.BillState != BillState.Book ||
                        (t.BillState == BillState.Book && t.RedState != BillRedState.None))
                        && t.ReviewedState == BillReviewedState.Draft &&
                        t.SignState == BillSignState.None && t.SourceType != (int)BillSourceType.Assets)
                        .Select(t => t.Id).ToArray();
                // Second set: in-period, non-depreciation vouchers that are posted and
                // red-reversed, deleted even if reviewed or signed.
                var deleteIds2 = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>()
                    .Where(t => ids.Contains(t.Id) &&
                        t.BillDate >= startData && t.SourceType != (int)BillSourceType.Assets &&
                        t.BillState == BillState.Book &&
                        t.RedState != BillRedState.None)
                        .Select(t => t.Id).ToArray();

                // Union already drops duplicates. For example, ids {1, 2, 3}, where 2 is posted
                // and not reversed and 3 is reviewed, posted and reversed, give {1, 3} if 1 meets
                // the first set.
                deleteIds = deleteIds.Union(deleteIds2).Distinct().ToArray();
                // An empty result returns success without any change, so ids that did not qualify
                // are skipped without reporting them.
                if (deleteIds.Length == 0)
                {
                    // Nothing qualified, so no transaction is opened and no log is written.
                    return null;
                }
                // BeginTran follows the two queries, so an exception in those queries triggers
                // RollbackTran with no transaction open.
                DbManger.BizDb.Ado.BeginTran();
                //记录删除日志
                DbManger.InsertableList<Ac_Bill_Operation_Log_Db>(BuildDeleteVoucherLog(deleteIds));
                // Each delete takes the filtered array, so ids outside it are never touched.
                DbManger.Deleteable<Ac_Bill_Voucher_Index_Db>(deleteIds);
                DbManger.Deleteable<Ac_Bill_Voucher_Item_Db>(p => deleteIds.Contains(p.Mid));
                DbManger.Deleteable<Ac_Bill_Voucher_Relation_Db>(p => deleteIds.Contains(p.VoucherId));
                //删除附件关联关系以及附件
                var attachmentService = new AttachmentService();
                // The attachments for all vouchers are removed in one call inside the transaction.
                attachmentService.DeleteRelated(deleteIds);


                // The distribution and cashier cleanup after the commit still run inside this try,
                // so an error there is returned as a delete failure message.
                DbManger.BizDb.Ado.CommitTran();
                //删除相关流转信息
                DeleteVoucherFlowDetail(deleteIds);
                //凭证删除现金日记账
                DeleteCashier(deleteIds);
            }
            catch (Exception ex)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return $"删除凭证异常：{ex.Message}";
            }
            // Null is returned both when nothing qualified and after a full delete.
            return null;
        }

        /// <summary>
        /// The method returns the account's name joined with its ancestors' names by underscores,
        /// with the code in front when requested. For accounts below level 1 it makes two queries.
        /// </summary>
        public string GetAccountFullName(int id, bool showAccountUserCode = true)
        {
            //1）凭证不超过前4级科目时的科目全名处理，单个查找效率比List要高
            var dto = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => p.Id == id)
                .Select(p => new Ac_Bas_Account_Dto
                {
                    Leveal = p.Leveal,
                    UserCode = p.UserCode,
                    FullName = p.FullName,
                    TypeId = p.TypeId
                }).First();

            // An unknown id gives an empty string, not an error.
            if (dto == null)
            {
                return string.Empty;
            }
            // A level-1 account is returned with its own code and name and no ancestor lookup.
            if (dto.Leveal == 1)
            {
                return showAccountUserCode ? $"{dto.UserCode} {dto.FullName}" : dto.FullName;
            }
            // Only prefixes longer than five characters are collected, so a TypeId of ten
            // characters or fewer collects none.
            List<string> tempParids = new List<string>();
            // Builds ancestor TypeId prefixes, shortening by 5 characters each step and skipping
            // prefixes of length 5 or less, so the level-1 name is left out. A 20-character TypeId
            // gives prefixes of length 15 and 10.
            for (int j = dto.TypeId.Length - 5; j > 5; j -= 5)
            {
                tempParids.Add(dto.TypeId.Substring(0, j));
            }
            // Ancestors are matched by TypeId within the login Sid. A prefix with no row is left
            // out of the name without an error.
            var parDtos = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => p.Sid == LoginUserInfo.Sid && tempParids.Contains(p.TypeId))
                .Select(p => new Ac_Bas_Account_Dto { FullName = p.FullName, TypeId = p.TypeId }).ToList();

            string fullname = string.Empty;
            // Sorting by TypeId puts shorter prefixes first, so ancestors appear from highest to
            // lowest level. The leading "_" is removed by Substring(1) below.
            parDtos.OrderBy(p => p.TypeId).ToList().ForEach(x => { fullname = (fullname + "_" + x.FullName); });
            fullname = fullname + "_" + dto.FullName;
            // A TypeId of length 15 gives one prefix of length 10, so fullname is "_P_A" and the
            // result is "code P_A". A TypeId of length 10 gives just "code A".
            return showAccountUserCode ? $"{dto.UserCode} {fullname.Substring(1)}" : fullname.Substring(1);
        }

        /// <summary>
        /// This is the batched version, keyed by account Id. Ids that are 0 or lower, and repeated
        /// ids, are dropped before querying. Ids with no account row are missing from the result.
        /// </summary>
        public Dictionary<int, BasInfo> GetAccountFullNames(params int[] ids)
        {
            //0.filter
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                // An empty or all-invalid input returns an empty dictionary without any query.
                return new Dictionary<int, BasInfo>();
            }

            // Only the columns used to build names are loaded.
            var list = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => ids.Contains(p.Id))
                .Select(p =>
                    new Ac_Bas_Account_Db
                    {
                        Id = p.Id,
                        Leveal = p.Leveal,
                        ParId = p.ParId,
                        TypeId = p.TypeId,
                        FullName = p.FullName,
                        UserCode = p.UserCode
                    }).ToList();

            // This returns an empty dictionary when none of the ids match an account.
            if (!list.Any() || list.Count == 0)
            {
                return new Dictionary<int, BasInfo>();
            }
            //1:不存在1级科目以下(二级、三级、四级)的科目，凭证不超过4级科目时的科目全名处理
            if (list.Where(p => p.Leveal > 1).Count() == 0)
            {
                // When every account found is level 1, each keeps its own FullName and no ancestor
                // query is made.
                return list.ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = (p1.FullName)
                });
            }
            // ParId is treated as the parent's TypeId, since it is later looked up in a map keyed
            // by TypeId.
            var tempParIds = new List<string>();
            foreach (var entity in list)
            {
                // Accounts that share a parent collect that parent's chain only once.
                if (entity.Leveal > 1 && !tempParIds.Contains(entity.ParId))
                {
                    tempParIds.Add(entity.ParId);
                    // Walks ParId up one 5-character segment per step, stopping before the
                    // length-5 prefix; stops early once a prefix is already collected, since its
                    // own ancestors were added with it.
                    for (int j = entity.ParId.Length - 5; j > 5; j -= 5)
                    {
                        var item = entity.ParId.Substring(0, j);
                        if (tempParIds.Contains(item))
                        {
                            break;
                        }
                        tempParIds.Add(item);
                    }
                }
            }

            // All parents and ancestors for the whole batch come back in one query, keyed by
            // TypeId within the login Sid.
            var dicPar = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => p.Sid == LoginUserInfo.Sid && tempParIds.Contains(p.TypeId)).
                Select(p => new Ac_Bas_Account_Db { TypeId = p.TypeId, FullName = p.FullName }).ToList().ToDictionary(p => p.TypeId, p1 => p1.FullName);

            //2:替换从父id得来的全路径，茨中返回二级(含)以下全路径【这里剔除了一级，界面已将一级全称通过下拉框出来】
            //比如：1001管理费用_1办公费,100101管理费用_1办公费_1打印复印，性能优化只可提升ids个数过大
            list.ForEach(x =>
            {
                // Level-1 entries keep their own name unchanged.
                if (x.Leveal > 1)
                {
                    // Throws KeyNotFoundException if a parent or ancestor TypeId has no row for
                    // the current Sid; the lookup has no fallback.
                    x.FullName = dicPar[x.ParId] + "_" + x.FullName;
                    // Prepends ancestors from nearest to farthest, ending at the length-10 prefix,
                    // so the level-1 name is never prepended. With ParId "100101001" of length 15,
                    // this adds the names for length 15 and 10 only.
                    for (int j = x.ParId.Length - 5; j >= 10; j -= 5)
                    {
                        // The direct parent is always prepended first, whatever its length. For a
                        // ParId of length 10, the loop does not run, so only the parent's name is
                        // added.
                        x.FullName = dicPar[x.ParId.Substring(0, j)] + "_" + x.FullName;
                    }
                }
            });

            // UserCode comes from the account row, and the callers decide whether to show it.
            return list.ToDictionary(p => p.Id, p1 => new BasInfo
            {
                UserCode = p1.UserCode,
                FullName = (p1.FullName)
            });
        }

        /// <summary>
        /// afullname is filled in place on each line, using one batched lookup for all accounts.
        /// When the flag is on, the prefix is the line's own UserCode, not the account's code.
        /// </summary>
        public void VoucherItemFullNameProcess(List<AccountingVoucherItemParsms> list, bool voucherShowAccountUserCode = true)
        {
            // An empty list returns without a query. Any() throws on a null list.
            if (!list.Any())
            {
                return;
            }
            // Repeated and non-positive Aid values are handled inside GetAccountFullNames.
            var dic = GetAccountFullNames(list.Select(p => p.Aid).ToArray());
            // GetAccountFullNames never returns null, so this is a defensive check. Lines whose
            // account is not found get an empty name.
            if (dic == null)
            {
                return;
            }
            // ContainsKey protects against accounts that were filtered out or missing, so those
            // lines get an empty name.
            list.ForEach(x => x.afullname = dic.ContainsKey(x.Aid) ? (voucherShowAccountUserCode ? $"{x.UserCode} {dic[x.Aid].FullName}" : dic[x.Aid].FullName) : string.Empty);
        }

        #region 私有方法

        /// <summary>
        /// This makes one Delete log entry per header found, with a JSON snapshot of its number,
        /// type, yyyy-MM-dd date, id and comment. Ids without a header make no entry, and all
        /// entries share one timestamp and user.
        /// </summary>
        private List<Ac_Bill_Operation_Log_Db> BuildDeleteVoucherLog(params long[] ids)
        {
            //记录删除日志
            var logs = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Where(p => ids.Contains(p.Id))
                .Select(p => new
                {
                    p.VoucherNo,
                    p.Type,
                    BillDate = p.BillDate.ToString("yyyy-MM-dd"),
                    p.Id,
                    p.Comment
                }).ToList();
            var result = new List<Ac_Bill_Operation_Log_Db>();
            var time = DateTime.Now;
            var userId = LoginUserInfo.UserID;
            // Each entry gets a new Id from IdTools, and BillId ties it to the deleted voucher.
            logs.ForEach(x => result.Add(new Ac_Bill_Operation_Log_Db()
            {
                Id = IdTools.NextId(),
                CreateDate = time,
                EId = userId,
                BillId = x.Id,
                BillType = (int)BillType.Voucher,
                OperationType = (int)Ac.Model.Enum.OperationType.Delete,
                BeforeData = x.ToJson()
            }));
            // This returns an empty list when none of the ids exist, so the InsertableList call
            // then has nothing to insert.
            return result;
        }

        //删除相关流转明细
        private void DeleteVoucherFlowDetail(params long[] ids)
        {
            //删除分录流水
            DbManger.Deleteable<Ac_Bill_Voucher_Distribution_Db>(p => ids.Contains(p.VoucherId));
        }

        /// <summary>
        /// When the setting is on, journal rows on or after the current cashier start date are
        /// deleted. Whatever remains is then unlinked by setting VoucherId to 0. Because the delete
        /// runs first, older rows, or all rows when the setting is off, stay but lose their voucher
        /// link.
        /// </summary>
        private void DeleteCashier(params long[] ids)
        {
            // Cashier cleanup errors are handled by CustomTry, so they do not fail the voucher
            // delete.
            CustomTry.Execute(() =>
            {
                //Ac_Bill_Cashier_Journal_Db模块凭证删除、反记账是否同步删除现金日记账的参数设置
                if (CacheFinancialParameterSetting.Data.VoucherDeleteCashierDiary)
                {
                    //注：当出纳期间结束日期小于凭证期间，则允许同步删除 使用场景1：当出纳期间小于凭证期间(注删除数据时是增量方式所以无法删除)
                    DbManger.Deleteable<Ac_Bill_Cashier_Journal_Db>().Where(p => ids.Contains(p.VoucherId) && p.BusinessDate >= PeriodService.CurrentCashierStartDate((int)BillType.现金日记账)).ExecuteCommand();
                }
                //现金日记账解绑凭证信息
                DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>(p => new Ac_Bill_Cashier_Journal_Db() { VoucherId = 0 }, p => ids.Contains(p.VoucherId));
            });
        }
        #endregion
    }
}
