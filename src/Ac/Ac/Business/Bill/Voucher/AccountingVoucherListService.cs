/*
 * Builds paged voucher list results and voucher print data. GetPageList first runs a filter query
 * over voucher headers, line items and accounts that yields a distinct set of matching voucher
 * ids. It then joins every line of those vouchers back in, sorts and pages the rows, and passes
 * the page to ItemProcess. ItemProcess resolves names in batches and expects the rows of each
 * voucher to sit next to each other. Print loads the headers and lines for the given ids, fills in
 * names and composed text, and links lines to headers through Mid.
 */
using Ac.IBusiness.Accounting;
using Ac.IBusiness.Sys;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams;
using Ac.Model.QueryParams.Accounting;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac;
using Ac.Business.Core.Bill.Voucher;
using Ac.Business.Core.Extension;
using Ac.Model.Accounting;
using Ac.Model.BaseInfo;
using Ac.Model.System;
using Ac.Model.System.Print;
using Models;
using SqlSugar;

namespace Ac.Business.Bill.Voucher
{
    public class AccountingVoucherListService : IAccountingVoucherListService
    {
        public List<VoucherListDto> GetPageList(AccountingVoucherListQueryParsms par, int pageIndex, int pageSize, out VoucherListPageInfo other)
        {
            // State conditions are OR-ed together. Selecting IsDraft and IsSign therefore returns
            // drafts plus signed vouchers, not only signed drafts.
            Expressionable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db> stateExp = new Expressionable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db>();

            stateExp.OrIF(par.IsDraft, (i, d) => (BillState)i.BillState == BillState.Draft);
            stateExp.OrIF(par.IsError, (i, d) => (BillState)i.BillState == BillState.Error);
            stateExp.OrIF(par.IsDiscard, (i, d) => (BillState)i.BillState == BillState.Discard);
            stateExp.OrIF(par.IsBook, (i, d) => (BillState)i.BillState == BillState.Book);

            stateExp.OrIF(par.IsReviewed, (i, d) => (BillReviewedState)i.ReviewedState == BillReviewedState.Reviewe);
            stateExp.OrIF(par.IsSign, (i, d) => (BillSignState)i.SignState == BillSignState.Sign);

            // The "Not" flags test the reviewed state against Draft and the sign state against
            // None. They are OR-ed with the other flags like any of them.
            stateExp.OrIF(par.NotReviewed, (i, d) => (BillReviewedState)i.ReviewedState == BillReviewedState.Draft);
            stateExp.OrIF(par.NotSign, (i, d) => (BillSignState)i.SignState == BillSignState.None);

            // Amount bounds are AND-ed together. Direction -1 checks either side, 0 checks only
            // BorrowTotal and 1 checks only LoanTotal. A zero amount on the checked side never
            // matches. Example: TotalStart 100, TotalEnd 500, Direction 0 keeps a line with
            // BorrowTotal 300 and drops a line with BorrowTotal 0 or 600.
            Expressionable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db> totalExp = new Expressionable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db>();

            // A bound of 0 means unbounded, so a limit of exactly zero cannot be requested.
            if (par.TotalStart != 0)
            {
                totalExp.AndIF(par.Direction == -1, (i, d) => (d.BorrowTotal != 0 && d.BorrowTotal >= par.TotalStart) || (d.LoanTotal != 0 && d.LoanTotal >= par.TotalStart));
                totalExp.AndIF(par.Direction == 0, (i, d) => d.BorrowTotal != 0 && d.BorrowTotal >= par.TotalStart);
                totalExp.AndIF(par.Direction == 1, (i, d) => d.LoanTotal != 0 && d.LoanTotal >= par.TotalStart);
            }

            if (par.TotalEnd != 0)
            {
                totalExp.AndIF(par.Direction == -1, (i, d) => (d.BorrowTotal != 0 && d.BorrowTotal <= par.TotalEnd) || (d.LoanTotal != 0 && d.LoanTotal <= par.TotalEnd));
                totalExp.AndIF(par.Direction == 0, (i, d) => d.BorrowTotal != 0 && d.BorrowTotal <= par.TotalEnd);
                totalExp.AndIF(par.Direction == 1, (i, d) => d.LoanTotal != 0 && d.LoanTotal <= par.TotalEnd);
            }

            // Without the permission, any creator filter from the caller is replaced by the
            // current user. This writes into par itself.
            if (!UserPermission.Limit_Voucher_LookOther)
            {
                par.CreateIds = new int[] { LoginUserInfo.UserID };
            }

            // Filtering happens at line level. A voucher matches when any one of its lines passes
            // the line conditions (Cid, amounts, Bids, Dids, Eids, DetailComment, account code
            // range), and Distinct collapses those lines to one id per voucher. Lines whose Aid
            // has no account row drop out through the inner join. The bill date range is always
            // applied. Type, voucher number and SourceType (-1 means any) are skipped when they
            // are unset.
            var find = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>()
                .InnerJoin<Ac_Bill_Voucher_Item_Db>((i, d) => i.Id == d.Mid)
                .InnerJoin<Ac_Bas_Account_Db>((i, d, atype) => d.Aid == atype.Id)
                .WhereIF(par.Sid != null && par.Sid.Length > 0, (i, d) => par.Sid.Contains(i.Sid))

                .Where(i => i.BillDate >= par.BillDateStart && i.BillDate <= par.BillDateEnd)
                .WhereIF(!string.IsNullOrWhiteSpace(par.UserCodeStart), "  atype.usercode >= @atypeUserCodeStart ", new { atypeUserCodeStart = par.UserCodeStart })

                .WhereIF(!string.IsNullOrWhiteSpace(par.UserCodeEnd), "  atype.usercode <= @atypeUserCodeEnd ", new { atypeUserCodeEnd = par.UserCodeEnd })

                .WhereIF(par.Type > 0, (i, d) => (int)i.Type == par.Type)
                .WhereIF(par.VoucherNoStart > 0, (i, d) => i.VoucherNo >= par.VoucherNoStart)
                .WhereIF(par.VoucherNoEnd > 0, (i, d) => i.VoucherNo <= par.VoucherNoEnd)

                .Where(stateExp.ToExpression())
                .WhereIF(par.SourceType != -1, (i, d) => i.SourceType == par.SourceType)
                .WhereIF(!par.Comment.IsNullOrEmpty(), (i, d) => i.Comment.Contains(par.Comment))
                .WhereIF(!par.DetailComment.IsNullOrEmpty(), (i, d) => d.Comment.Contains(par.DetailComment))

                .WhereIF(par.CreateIds != null && par.CreateIds.Length > 0, (i, d) => par.CreateIds.Contains(i.CreateId))
                .WhereIF(par.ReviewedIds != null && par.ReviewedIds.Length > 0, (i, d) => par.ReviewedIds.Contains(i.ReviewedId))
                .WhereIF(par.BookIds != null && par.BookIds.Length > 0, (i, d) => par.BookIds.Contains(i.BookId))
                .WhereIF(par.SignIds != null && par.SignIds.Length > 0, (i, d) => par.SignIds.Contains(i.SignId))

                .WhereIF(par.Cid > 0, (i, d) => d.Cid == par.Cid)

                .WhereIF(par.TotalStart != 0 || par.TotalEnd != 0, totalExp.ToExpression())


            .WhereIF(par.Bids != null && par.Bids.Length > 0, (i, d) => par.Bids.Contains(d.Bid))
            .WhereIF(par.Dids != null && par.Dids.Length > 0, (i, d) => par.Dids.Contains(d.Did))
            .WhereIF(par.Eids != null && par.Eids.Length > 0, (i, d) => par.Eids.Contains(d.Eid))
            .Select((i, d) => new IdDto() { Id = i.Id }).Distinct();


            // ToPageList fills this by ref with the total row count, not the voucher count.
            var totalCount = 0;

            var orderOrginStr = string.Empty;

            // When the caller gives no order, the defaults are added to par.OrderSource itself.
            // Ending with i.Id keeps each voucher's lines adjacent, which ItemProcess depends on.
            var orderSource = par.OrderSource;
            if (orderSource.Count == 0)
            {
                orderSource.Add(new AcOrderByModel(){FieldName = "i.BillDate"});
                orderSource.Add(new AcOrderByModel(){FieldName = "i.VoucherNo"});
                orderSource.Add(new AcOrderByModel() { FieldName = "i.Id" });
            }

            orderOrginStr = orderSource.ToOrderSql();

            // The item join uses only Mid, so every line of a matched voucher is returned, not
            // just the lines that met the filters. Paging counts line rows, so one voucher can be
            // split across two pages.
            var list = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>()
                .InnerJoin<Ac_Bill_Voucher_Item_Db>((i, d) => i.Id == d.Mid)
                .InnerJoin<IdDto>(find, (i, d, id) => i.Id == id.Id)
                .OrderBy(orderOrginStr)
                .Select((i, d, id) => new VoucherListDto()
                {
                    Sid = i.Sid,
                    Id = i.Id,
                    BillDate = i.BillDate.ToString("yyyy-MM-dd"),
                    Type = i.Type,
                    VoucherNo = i.VoucherNo,
                    FYear = i.FYear,
                    FMonth = i.FMonth,

                    SourceType = i.SourceType,
                    Comment = i.Comment,

                    RedState = (int)i.RedState,

                    CreateId = i.CreateId,
                    BookId = i.BookId,
                    DiscardId = i.DiscardId,
                    ErrorId = i.ErrorId,
                    SignId = i.SignId,
                    ReviewedId = i.ReviewedId,

                    AttachCount = i.AttachCount,

                    ReviewedState = (int)i.ReviewedState,
                    BillState = (int)i.BillState,
                    DiscardState = (int)i.BillState,
                    SignState = (int)i.SignState,



                    DetailsComment = d.Comment,

                    Aid = d.Aid,
                    Cid = d.Cid,
                    Rate = d.Rate,

                    JTotal = d.BorrowTotal == 0 ? 0 : d.Total,
                    DTotal = d.LoanTotal == 0 ? 0 : d.Total,

                    BorrowTotal = d.BorrowTotal,
                    LoanTotal = d.LoanTotal,

                    Qty = d.Qty,
                    Price = d.Price,
                    Bid = d.Bid,
                    Did = d.Did,
                    Eid = d.Eid,

                    PrId = d.PrId,
                    Pid = d.Pid
                })
                .ToPageList(pageIndex, pageSize, ref totalCount);

            // Display names and header text are filled in place on the paged rows.
            ItemProcess(list);

            other = new VoucherListPageInfo()
            {
                TotalCount = totalCount,
            };

            // The distinct voucher count needs a second query, so it is only run when the page
            // query found rows.
            if (totalCount > 0)
            {
                other.VoucherCount = find.Count();
            }


            return list;


        }

        /// <summary>
        /// Fills display fields on the rows in place. Lookups are gathered first so that each kind
        /// of name costs one service call rather than one per row. An empty list returns before any
        /// service is resolved.
        /// </summary>
        public void ItemProcess(List<VoucherListDto> list)
        {
            if (!list.Any())
            {
                return;
            }

            var service = IocManager.Resolve<IBasFullNameService>();
            var aids = list.Where(p => p.Aid > 0).Select(p => p.Aid).Distinct().ToArray();
            var bids = list.Where(p => p.Bid > 0).Select(p => p.Bid).Distinct().ToArray();
            var dids = list.Where(p => p.Did > 0).Select(p => p.Did).Distinct().ToArray();


            // Employee ids and all the user-role ids are resolved through the same GetEtype
            // lookup, so they are pooled and de-duplicated at the call.
            List<int> sids = new List<int>();

            sids.AddRange(list.Where(p => p.Eid > 0).Select(p => p.Eid));
            sids.AddRange(list.Where(p => p.CreateId > 0).Select(p => p.CreateId));
            sids.AddRange(list.Where(p => p.BookId > 0).Select(p => p.BookId));
            sids.AddRange(list.Where(p => p.DiscardId > 0).Select(p => p.DiscardId));
            sids.AddRange(list.Where(p => p.SignId > 0).Select(p => p.SignId));
            sids.AddRange(list.Where(p => p.ReviewedId > 0).Select(p => p.ReviewedId));
            sids.AddRange(list.Where(p => p.ErrorId > 0).Select(p => p.ErrorId));

            var pids = list.Where(p => p.Pid > 0).Select(p => p.Pid).Distinct().ToArray();


            var Atypes = new VoucherService().GetAccountFullNames(aids);
            var Btypes = service.GetBtype(bids);
            var Dtypes = service.GetDtype(dids);
            var Etypes = service.GetEtype(sids.Distinct().ToArray());
            var Ptypes = service.GetPtype(pids);

            // Indexed by the voucher Type value. Index 0 is blank, and a Type outside 0..4 throws
            // IndexOutOfRangeException.
            string[] BillTypeStrs = { "", "记", "收", "付", "转" };

            // Holds the previous row's voucher Id. A change of Id marks the first row of the next
            // voucher.
            long voucherId = 0;

            var defStr = string.Empty;

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                // BillInfo is set on every row, before continuation rows have BillDate cleared
                // below, so each row keeps its own date and number text.
                item.BillInfo = $"{item.BillDate}  {BillTypeStrs[(int)item.Type]}_{item.VoucherNo}";


                // Example: rows with Ids 7, 7, 8 give header text on the first 7 and on 8. The
                // second 7 gets blanked header fields, so each voucher's header shows once.
                if (item.Id != voucherId)
                {
                    item.VoucherNoStr = $"{BillTypeStrs[(int)item.Type]}_{item.VoucherNo}";
                    item.PeriodStr = $"{item.FYear}年{item.FMonth}期";

                    // A missing id, including 0, falls back to the empty default instead of
                    // throwing.
                    item.CreateName = Etypes.ContainsKey(item.CreateId) ? Etypes[item.CreateId].FullName : defStr;
                    item.BookName = Etypes.ContainsKey(item.BookId) ? Etypes[item.BookId].FullName : defStr;
                    item.DiscardName = Etypes.ContainsKey(item.DiscardId) ? Etypes[item.DiscardId].FullName : defStr;
                    item.ErrorName = Etypes.ContainsKey(item.ErrorId) ? Etypes[item.ErrorId].FullName : defStr;
                    item.SignName = Etypes.ContainsKey(item.SignId) ? Etypes[item.SignId].FullName : defStr;
                    item.ReviewedName = Etypes.ContainsKey(item.ReviewedId) ? Etypes[item.ReviewedId].FullName : defStr;

                    // A zero attachment count shows as blank rather than "0".
                    item.AttachCountStr = item.AttachCount > 0 ? item.AttachCount.ToString() : string.Empty;

                }
                else
                {
                    // Continuation rows get empty text and -1 states so that header columns render
                    // blank for them.
                    item.sFullName = defStr;
                    item.BillDate = null;
                    item.Comment = defStr;
                    item.SourceType = 10;
                    item.ReviewedState = -1;
                    item.BillState = -1;
                    item.DiscardState = -1;
                    item.SignState = -1;
                }


                // Line-level names are resolved on every row, the first row and continuation rows
                // alike.
                item.afullname = Atypes.ContainsKey(item.Aid) ? Atypes[item.Aid].FullName : defStr;
                item.ausercode = Atypes.ContainsKey(item.Aid) ? Atypes[item.Aid].UserCode : defStr;
                item.bfullname = Btypes.ContainsKey(item.Bid) ? Btypes[item.Bid].FullName : defStr;
                item.dfullname = Dtypes.ContainsKey(item.Did) ? Dtypes[item.Did].FullName : defStr;
                item.efullname = Etypes.ContainsKey(item.Eid) ? Etypes[item.Eid].FullName : defStr;
                item.pfullname = Ptypes.ContainsKey(item.Pid) ? Ptypes[item.Pid].FullName : defStr;
                voucherId = item.Id;

            }
        }

        /// <summary>
        /// Headers are read in date and voucher-number order. Lines are sorted by Mid and then Id
        /// so that each voucher's lines come out grouped and in their stored order.
        /// </summary>
        public PrintResultDto Print(long[] ids)
        {
            var db = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Where(p => ids.Contains(p.Id)).OrderBy(p => new { p.BillDate, p.VoucherNo }).ToList();

            var printInfos = db.MappingList<Ac_Bill_Voucher_Index_Dto>();

            // Each call maps one id property to its full-name property through an Etype lookup.
            printInfos.SetFullName(p=>p.CreateId, p=>p.CreateFullName, BasType.Etype);
            printInfos.SetFullName(p=>p.ReviewedId, p=>p.ReviewedFullName, BasType.Etype);
            printInfos.SetFullName(p=>p.SignId, p=>p.SignFullName, BasType.Etype);
            printInfos.SetFullName(p=>p.BookId, p=>p.BookFullName, BasType.Etype);
            printInfos.SetFullName(p=>p.ModifyId, p=>p.ModifyFullName, BasType.Etype);

            var details = IocManager.Resolve<IVoucherService>().GetItems(ids, true);

            details = details.OrderBy(p => p.Mid).ThenBy(p => p.Id).ToList();


            new VoucherService().VoucherItemFullNameProcess(details, true);

            var defStr = string.Empty;

            // Joins the non-empty names, each prefixed with "/", and the next step strips the
            // leading slash. Example: bfullname "A", empty efullname, dfullname "C" gives "/A/C"
            // and then "A/C". Content stays empty when all four names are empty.
            details.Fill(x => x.Content = (x.bfullname.IsNullOrEmpty() ? defStr : "/" + x.bfullname) + (x.efullname.IsNullOrEmpty() ? defStr : "/" + x.efullname) + (x.dfullname.IsNullOrEmpty() ? defStr : "/" + x.dfullname) + (x.pfullname.IsNullOrEmpty() ? defStr : "/" + x.pfullname));
            details.Fill(x =>
            {
                if (!x.Content.IsNullOrEmpty())
                {
                    x.Content = x.Content.Substring(1);
                }
            });

            details.SetFullName(p=>p.Cid, p=>p.Cidfullname, BasType.Currency);
            details.SetFullName(p=>p.UnitId, p=>p.PtypeUnitFullName, BasType.PtypeUnit);


            // The print object pairs each header with its lines by matching header Id to line Mid.
            var result = PrintTools.CreateObject(printInfos, details, p => p.Id, p => p.Mid, "业务凭证");


            return result;

        }

    }
}
