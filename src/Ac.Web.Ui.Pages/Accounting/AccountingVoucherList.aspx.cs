/*
 * Serves the voucher list page: Initialize loads query schemes, the currency list, sort options
 * and one Context flag per voucher permission, then binds an AccountingVoucherListDataSource with
 * null parameters. Web methods act on the vouchers picked in the grid: BatchUpdateStatus runs a
 * status change for each voucher through VoucherService, while Delete and GetBatchPrintData pass
 * id arrays to services. The data source pages rows from IAccountingVoucherListService and keeps
 * the total row count for DoSum. It also caches the voucher count for five seconds, and
 * GetVoucherCount reads it back under the same pager id.
 */
using System;
using System.Data;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Bill.Voucher;
using Ac.Business.Core.Extension;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Core.Session;
using Ac.IBusiness.Accounting;
using Ac.IBusiness.Bill;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.Cache;
using Ac.Model.Enum;
using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.System.Print;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Models;

namespace Ac.Web.Ui.Pages.Accounting
{
    [NeedLogin]
    public partial class AccountingVoucherList : Page
    {
        public override void Initialize()
        {
            base.Initialize(); 
            CustomError.NoPeriodInformationPrompt();
            Context.SetQuerySchemeDataSource(QuerySchemeType.AccountingVoucherList);
            Context["startSource"] = null;
            Context["endSource"] = null;
            Context["dataCurrency"] = new BaseInfoQueryService().GetCurrencylistStr();
            QueryDateBind();
            //----------------------------------------凭证权限
            Context["GridDataSource"] = new AccountingVoucherListDataSource(null);
            Context["Limit_Voucher_Add"] = UserPermission.Limit_Voucher_Add;
            Context["Limit_Voucher_Update"] = UserPermission.Limit_Voucher_Update;
            Context["Limit_Voucher_Delete"] = UserPermission.Limit_Voucher_Delete;
            // Each group flag is true when the user holds either direction of the action; discard
            // permission without discard-cancel still gives Discard true, and the per-direction
            // flags below stay separate.
            Context["Discard"] = UserPermission.Limit_Voucher_Discard || UserPermission.Limit_Voucher_Discard_Cancel;
            Context["Limit_Voucher_Discard"] = UserPermission.Limit_Voucher_Discard;
            Context["Limit_Voucher_Discard_Cancel"] = UserPermission.Limit_Voucher_Discard_Cancel;
            Context["Error"] = UserPermission.Limit_Voucher_Error || UserPermission.Limit_Voucher_Error_Cancel;
            Context["Limit_Voucher_Error"] = UserPermission.Limit_Voucher_Error;
            Context["Limit_Voucher_Error_Cancel"] = UserPermission.Limit_Voucher_Error_Cancel;
            Context["Audit"] = UserPermission.Limit_Voucher_Audit || UserPermission.Limit_Voucher_Audit_Reverse;
            Context["Limit_Voucher_Audit"] = UserPermission.Limit_Voucher_Audit;
            Context["Limit_Voucher_Audit_Reverse"] = UserPermission.Limit_Voucher_Audit_Reverse;
            Context["Sign"] = UserPermission.Limit_Voucher_Sign || UserPermission.Limit_Voucher_Sign_Cancel;
            Context["Limit_Voucher_Sign"] = UserPermission.Limit_Voucher_Sign;
            Context["Limit_Voucher_Sign_Cancel"] = UserPermission.Limit_Voucher_Sign_Cancel;
            Context["Book"] = UserPermission.Limit_Voucher_Book || UserPermission.Limit_Voucher_Book_Reverse;
            Context["Limit_Voucher_Book"] = UserPermission.Limit_Voucher_Book;
            Context["Limit_Voucher_Book_Reverse"] = UserPermission.Limit_Voucher_Book_Reverse;
            Context["Limit_Voucher_Red"] = UserPermission.Limit_Voucher_Red;
            Context["Limit_Voucher_Print"] = UserPermission.Limit_Voucher_Print;
            Context["Limit_Voucher_Export"] = UserPermission.Limit_Voucher_Export;
            var lookOther = UserPermission.Limit_Voucher_LookOther;
            Context["Limit_Voucher_LookOther"] = UserPermission.Limit_Voucher_LookOther;
            // The tip is empty when the user may view vouchers made by others, and otherwise holds
            // the message to display.
            Context["Limit_Voucher_LookOther_Tip"] = lookOther ? "" : "你没有查看他人制作的凭证权限";
            // Each ColumnName holds one column expression or two joined by '&', and ShowName is
            // its label in the sort picker.
            Context.SetSortDataSource(new List<Ac.Model.Report.SortDto>
            {
                new Ac.Model.Report.SortDto { ColumnName = "i.BillDate", ShowName = "凭证日期" },
                new Ac.Model.Report.SortDto { ColumnName = "i.Type&i.VoucherNo", ShowName = "凭证字号" },
                new Ac.Model.Report.SortDto { ColumnName = "i.FYear&i.FMonth", ShowName = "会计期间" },
                new Ac.Model.Report.SortDto { ColumnName = "i.AttachCount", ShowName = "附件数" },
                new Ac.Model.Report.SortDto { ColumnName = "i.SourceType", ShowName = "凭证来源" },
                new Ac.Model.Report.SortDto { ColumnName = "i.Comment", ShowName = "说明" },
            });
        }
        #region 方法
        /// <summary>
        /// 更改凭证状态，
        /// <para>如作废，过账，冲销，反过帐等</para>
        /// </summary>
        /// <param name="operation">操作类型</param>
        /// <param name="id">操作的ID</param>
        [Obsolete("改为批量更新", true)]
        public ObjResult<bool> UpdateStatus(VoucherOperation operation, long id)
        {
            // Because && binds tighter than ||, each line pairs one operation with its own
            // permission; an operation not listed here is never blocked by this check.
            bool isNotPermit = operation == VoucherOperation.Error && !UserPermission.Limit_Voucher_Error ||
                               operation == VoucherOperation.ErrorCancel && !UserPermission.Limit_Voucher_Error_Cancel ||
                               operation == VoucherOperation.Discard && !UserPermission.Limit_Voucher_Discard ||
                               operation == VoucherOperation.DiscardCancel && !UserPermission.Limit_Voucher_Discard_Cancel ||
                               operation == VoucherOperation.Reviewed && !UserPermission.Limit_Voucher_Audit ||
                               operation == VoucherOperation.ReviewedCancel && !UserPermission.Limit_Voucher_Audit_Reverse ||
                               operation == VoucherOperation.Sign && !UserPermission.Limit_Voucher_Sign ||
                               operation == VoucherOperation.SignCancel && !UserPermission.Limit_Voucher_Sign_Cancel ||
                               operation == VoucherOperation.Book && !UserPermission.Limit_Voucher_Book ||
                               operation == VoucherOperation.BookCancel && !UserPermission.Limit_Voucher_Book_Reverse ||
                               operation == VoucherOperation.Red && !UserPermission.Limit_Voucher_Red;
            if (isNotPermit) return this.NoPermissionResult<bool>();

            string message = string.Empty;
            if (operation == VoucherOperation.Book || operation == VoucherOperation.BookCancel || operation == VoucherOperation.Red)
            {
                //记账反记账红冲操作加上总账期间判断
                message = new VoucherService().BookOrRed(operation, id);
            }
            else
            {
                message = new VoucherService().UpdateStatus(operation, id);
            }

            // An empty message means success; any other text is the service's failure reason,
            // returned together with false.
            return new ObjResult<bool>(message.IsNullOrEmpty()) { message = message };
        }

        /// <summary>
        /// 批量更改凭证状态，
        /// <para>如作废，过账，冲销，反过帐等</para>
        /// </summary>
        /// <param name="operation">操作类型</param>
        /// <param name="list">操作的凭证列表集合</param>
        [WebMethod]
        public ObjResult<List<string>> BatchUpdateStatus(VoucherOperation operation, List<AccountingVoucherListBatchParsms> list)
        {
            // Same operation-to-permission mapping as UpdateStatus; one missing permission rejects
            // the whole batch with code -1 before any voucher is touched.
            bool isNotPermit = operation == VoucherOperation.Error && !UserPermission.Limit_Voucher_Error ||
                               operation == VoucherOperation.ErrorCancel && !UserPermission.Limit_Voucher_Error_Cancel ||
                               operation == VoucherOperation.Discard && !UserPermission.Limit_Voucher_Discard ||
                               operation == VoucherOperation.DiscardCancel && !UserPermission.Limit_Voucher_Discard_Cancel ||
                               operation == VoucherOperation.Reviewed && !UserPermission.Limit_Voucher_Audit ||
                               operation == VoucherOperation.ReviewedCancel && !UserPermission.Limit_Voucher_Audit_Reverse ||
                               operation == VoucherOperation.Sign && !UserPermission.Limit_Voucher_Sign ||
                               operation == VoucherOperation.SignCancel && !UserPermission.Limit_Voucher_Sign_Cancel ||
                               operation == VoucherOperation.Book && !UserPermission.Limit_Voucher_Book ||
                               operation == VoucherOperation.BookCancel && !UserPermission.Limit_Voucher_Book_Reverse ||
                               operation == VoucherOperation.Red && !UserPermission.Limit_Voucher_Red;
            if (isNotPermit)
            {
                return new ObjResult<List<string>>(-1, null, "无权限进行该操作！");
            }

            // data collects one line per failed voucher, so an empty list after the loop means
            // every voucher succeeded.
            var result = new ObjResult<List<string>>();
            result.data = new List<string>();

            bool isBook = false;
            if (operation == VoucherOperation.Book || operation == VoucherOperation.BookCancel || operation == VoucherOperation.Red)
            {
                // The ledger-opened check runs once for the whole batch, not per voucher, and a
                // failure stops Book, BookCancel and Red for every item.
                if (!PeriodService.IsAccountOpening(LoginUserInfo.Sid))
                {
                    return new ObjResult<List<string>>(-1, null, "总账未开账，不能执行该操作！！");
                }
                isBook = true;
            }


            VoucherService service = new VoucherService();
            ICashierJournalUsingVoucherService cashierService = IocManager.Resolve<ICashierJournalUsingVoucherService>();
            // Vouchers are processed one at a time and independently: a failure is recorded, the
            // loop moves on to the next item, and nothing already done is undone here.
            foreach (var item in list)
            {
                string message = isBook ? service.BookOrRed(operation, item.Id) : service.UpdateStatus(operation, item.Id);

                if (!message.IsNullOrEmpty()) //操作失败
                {
                    // BillInfo "X-1" with message "m" gives "【X-1】m", so the user can see which
                    // voucher failed.
                    result.data.Add($"【{item.BillInfo}】{message}");
                }
                else //操作成功且是签字或取消签字操作 进行出纳签字处理
                {
                    if (operation == VoucherOperation.Sign || operation == VoucherOperation.SignCancel)
                    {
                        // Cashier signature processing follows only a successful Sign or
                        // SignCancel; it runs through CustomTry.Execute, and its outcome is never
                        // added to the returned list.
                        CustomTry.Execute(() => { cashierService.SignatureProcessing(item.Id, operation); });
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// 凭证批量删除
        /// </summary>
        /// <param name="ids">待删除的凭证ID</param>
        [WebMethod]
        public ObjResult<bool> Delete(long[] ids)
        {
            // A user without delete permission gets the no-permission result, and
            // DeleteVoucherMore is never called.
            if (!UserPermission.Limit_Voucher_Delete) return this.NoPermissionResult<bool>();
            string message = new VoucherService().DeleteVoucherMore(ids);
            return new ObjResult<bool>(message.IsNullOrEmpty()) { message = message };
        }


        /// <summary>
        /// 凭证批量打印
        /// </summary>
        /// <param name="ids">待打印的凭证ID</param>
        [WebMethod]
        public ObjResult<PrintResultDto> GetBatchPrintData(long[] ids)
        {
            // Print data for all requested ids is built in a single service call.
            return new ObjResult<PrintResultDto>(IocManager.Resolve<IAccountingVoucherListService>().Print(ids));
        }


        /// <summary>
        /// 批量导出，获取导出的凭证数量
        /// </summary>
        /// <param name="pagerId">标记一个导出批次，方便获取总数，从前端传到后台</param>
        [WebMethod]
        public ObjResult<int> GetVoucherCount(string pagerId)
        {
            // Reads the count DoQuery cached under "AccountingVoucherList" plus this pager id; -1
            // comes back when that query has not run or its five-second entry has expired.
            return new ObjResult<int>(MemoryCacheTools.Get<int>("AccountingVoucherList" + pagerId, -1));
        }
        #endregion
    }

    /// <summary>
    /// 账务处理>凭证
    /// </summary>
    [Serializable]
    public class AccountingVoucherListDataSource : SpPagerDataSource<AccountingVoucherListQueryParsms>
    {
        /// <summary>
        /// Row total from the most recent DoQuery, kept for DoSum; it is 0 until a query has run
        /// and stays unchanged when DoQuery returns early.
        /// </summary>
        private int totalCount = 0;

        public AccountingVoucherListDataSource(AccountingVoucherListQueryParsms par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery(int first, int count)
        {
            // Missing parameters or missing voucher-find permission both yield an empty table, not
            // null, so the grid renders with no rows.
            if (queryParams == null || !UserPermission.Limit_VoucherFind)
            {
                return new DataTable();
            }

            int[] defaultIdsArry = new int[] { };
            // Null filters are replaced before the service call: Sid falls back to the logged-in
            // account set and each id filter to an empty array. The defaults are written back into
            // queryParams, so later pages see them as already set.
            queryParams.Sid = queryParams.Sid ?? new int[] { LoginUserInfo.Sid };
            queryParams.CreateIds = queryParams.CreateIds ?? defaultIdsArry;
            queryParams.BookIds = queryParams.BookIds ?? defaultIdsArry;
            queryParams.ReviewedIds = queryParams.ReviewedIds ?? defaultIdsArry;
            queryParams.SignIds = queryParams.SignIds ?? defaultIdsArry;
            queryParams.Bids = queryParams.Bids ?? defaultIdsArry;
            queryParams.Dids = queryParams.Dids ?? defaultIdsArry;
            queryParams.Eids = queryParams.Eids ?? defaultIdsArry;
            // first is a zero-based row offset: first 40 with count 20 gives page 3 of 20 rows.
            int pageIndex = first / count + 1;
            int pageSize = count;
            VoucherListPageInfo pageInfo;
            var res = IocManager.Resolve<IAccountingVoucherListService>().GetPageList(queryParams, pageIndex, pageSize, out pageInfo).ToDataTable();
            //缓存当次查询凭证总数
            if (!PagerId.IsNullOrEmpty())
            {
                // Five seconds leaves time for a follow-up GetVoucherCount call; with no pager id
                // nothing is cached, and that call returns -1.
                MemoryCacheTools.Set($"AccountingVoucherList{PagerId}", pageInfo.VoucherCount, TimeSpan.FromSeconds(5));
            }

            MemoryCacheTools.Get<int>(PagerId, -1);
            // TotalCount drives paging through DoSum, while the VoucherCount cached above is a
            // separate figure read only by GetVoucherCount.
            totalCount = pageInfo.TotalCount;
            return res;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Hands back the count saved by the last DoQuery; the HashObject is empty, so no
            // column totals are given.
            itemCount = totalCount;
            return new HashObject();
        }
    }
}
