/*
 * Lists cashier journal entries for voucher creation and provides batch creation and removal of
 * their vouchers. BatchCreateVoucher passes the ids and summary type to
 * JournalBatchCreateVoucherService. BatchDeleteVoucher only sets VoucherId back to 0 on the
 * journal rows, so GetList counts them as having no voucher again. GetList filters journals by
 * Sid, date range, Caid, Cid and text, joins the voucher index depending on IsUsingVoucher, and
 * then fills display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Business.Core;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier.Report;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Cashier;
using SqlSugar;
using Ac.Business.Core.Extension;
using Ac.IBusiness.Cashier.Business;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class JournalToVoucherListService : IJournalToVoucherListService
    {
        #region 批量生成凭证

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="ids">需要生成凭证的ID数组</param>
        /// <param name="summaryType">汇总方式</param>
        public ObjResult<bool> BatchCreateVoucher(long[] ids, JournalCreateVoucherSummaryType summaryType)
        {
            // A new service is created for each call, and its result is passed back unchanged.
            return new JournalBatchCreateVoucherService().JournalBatchCreateVoucher(ids, summaryType);
        }

        #endregion

        #region 批量删除凭证

        /// <summary>
        /// 批量删除凭证
        /// </summary>
        /// <param name="ids">需要删除凭证的ID数组</param>
        public ObjResult<bool> BatchDeleteVoucher(long[] ids)
        {
            // Only the journal's VoucherId link is reset; no voucher table is changed here. The
            // result is true when at least one row was updated, so ids that match no row give
            // false.
            return new ObjResult<bool>(DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>()
                .SetColumns(p => p.VoucherId, 0)
                .Where(p => ids.Contains(p.Id)).ExecuteCommand() > 0);
        }

        #endregion

        /// <summary>
        /// 出纳流水生成凭证列表查询
        /// </summary>
        /// <returns></returns>
        public List<JournalToVoucherListDto> GetList(JournalToVoucherListQueryParams par)
        {
            #region sql查询

            // TypeNo is selected only when the voucher table is joined, which is whenever
            // IsUsingVoucher is not 1.
            var fields = $@"{(par.IsUsingVoucher != 1 ? " voucher.TypeNo ," : string.Empty)} b.FullName, b.UserCode ,
	            a.Id as JournalId , a.Cid , a.Rate , a.BusinessDate ,  a.CreateDate , a.CreateId , a.Aid , a.Bid , a.Did , a.Eid , 
	            a.BorrowTotal , a.LoanTotal , a.BorrowTotalY , a.LoanTotalY , a.Remark , a.Comment , a.VoucherId";

            // Several Caid ids become an IN list and a single id an equality; an empty array adds
            // no account filter. Cid -1 means no Cid filter, and IsUsingVoucher 1 keeps only
            // journals whose VoucherId is 0.
            var where = new StringBuilder(4048);
            where.Append(" a.Sid = @Sid AND a.BusinessDate >= @DateStart AND a.BusinessDate <= @DateEnd");
            where.AppendIf(par.Caid.Length > 1, " AND a.Caid IN (" + string.Join(",", par.Caid) + ") ");
            where.Append(par.Caid.Length == 1 ? $" AND a.Caid = {par.Caid[0]}" : string.Empty);
            where.AppendIf(par.Cid != -1, " AND a.Cid = @Cid");
            where.AppendIf(!par.Remark.IsNullOrWhiteSpace(), " AND a.Remark Like @Remark");
            where.AppendIf(!par.Comment.IsNullOrWhiteSpace(), " AND a.Comment Like @Comment");
            where.AppendIf(par.IsUsingVoucher == 1, " AND a.VoucherId = 0");

            #region  生成凭证后显示中间表

	        var whereJoin = string.Empty;
	        // IsUsingVoucher 0 left-joins, so all journals appear; any value other than 0 or 1
	        // inner-joins, keeping only journals whose VoucherId matches a voucher.
	        if (par.IsUsingVoucher != 1)
	        {
		        whereJoin = $" {(par.IsUsingVoucher == 0 ? " LEFT " : string.Empty)} JOIN Ac_Bill_Voucher_Index voucher ON a.VoucherId = voucher.Id ";
	        }
	        #endregion

            var sql = $@"SELECT {fields} FROM dbo.Ac_Bill_Cashier_Journal a 
                INNER JOIN Ac_Bas_Cashier_Account b ON a.Caid = b.Id 
                {whereJoin} WHERE {where} ";


            #endregion

            // Sid 0 is replaced by 2, and dates are passed as yyyy-MM-dd text. Remark and Comment
            // are wrapped in % for a contains match and are bound even when their filter is not
            // used.
            var paramList = new
            {
                Sid = par.Sid == 0 ? 2 : par.Sid,
                DateStart = par.DateStart.Format("yyyy-MM-dd"),
                DateEnd = par.DateEnd.Format("yyyy-MM-dd"),
                Cid = par.Cid,
                Remark = "%" + par.Remark + "%",
                Comment = "%" + par.Comment + "%",
            };

            var result = DbManger.Ado.SqlQuery<JournalToVoucherListDto>(sql, paramList);
            // An empty list is returned early, skipping the name lookups.
            if (result.Count == 0) return result;

            #region 基础资料

            // Each call fills a display name from an id: storehouse, staff, trader, account, and
            // staff again for the creator.
            BaseInfoDisplayService.SetFullName<JournalToVoucherListDto, int, string>(result, p => p.Did, p => p.Dfullname, BasType.GetBasStorehouse);
            BaseInfoDisplayService.SetFullName<JournalToVoucherListDto, int, string>(result, p => p.Eid, p => p.Efullname, BasType.GetBasStaff);
            BaseInfoDisplayService.SetFullName<JournalToVoucherListDto, int, string>(result, p => p.Bid, p => p.Bfullname, BasType.GetBasTrader);
            BaseInfoDisplayService.SetFullName<JournalToVoucherListDto, int, string>(result, p => p.Aid, p => p.Afullname, BasType.GetBasAccount);
            BaseInfoDisplayService.SetFullName<JournalToVoucherListDto, int, string>(result, p => p.CreateId, p => p.CreateName,
                BasType.GetBasStaff);

            #endregion

            return result;
        }
    }
}
