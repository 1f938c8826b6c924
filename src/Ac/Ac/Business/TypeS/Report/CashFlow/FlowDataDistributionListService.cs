/*
 * Lists voucher lines for cash-flow distribution, lets vouchers be locked or unlocked in bulk, and
 * loads one voucher's distribution and entry details. GetPageList builds a filtered join of
 * voucher headers, voucher items and accounts, then fills display strings and person and book
 * names on the returned rows. VoucherLock and GetBillDetails run raw SQL through DbManger.Ado.
 * None of the methods keep state between calls.
 */
using Ac.IBusiness.Report.CashFlow;
using Ac.Model.CashFlow.Report;
using Ac.Model.QueryParams.CashFlow;
using Ac.Business.Core.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using AC;
using System.Linq.Expressions;
using SqlSugar;

namespace Ac.Business.TypeS.Report.CashFlow
{
    /// <summary>
    /// 现金流量数据分配单列表 (现金流量表)
    /// </summary>   
    [Export(typeof(IFlowDataDistributionListService), LifeTime = LifeTime.Single)]
    public class FlowDataDistributionListService : IFlowDataDistributionListService
    {
        /// <summary>
        /// 按条件查询分页数据
        /// </summary>
        /// <param name="par">搜索参数</param>
        public List<FlowDataDistributionListDto> GetPageList(FlowDataDistributionListQueryParams par)
        {
            // Without Limit_Voucher_LookOther, any CreateIds sent by the caller are replaced with
            // just the current user, so the CreateIds filter below limits the list to the user's
            // own vouchers.
            if (!UserPermission.Limit_Voucher_LookOther)
            {
                par.CreateIds = new[] { LoginUserInfo.UserID };
            }

            // The result has one row per voucher item whose account has Type1 of 1 or 2. Items of
            // other accounts, and vouchers with no items, fail the inner join. The date range
            // includes both ends. Voided vouchers and those not in the normal red state are left
            // out. A numeric filter of 0 means no bound, and a blank text filter is skipped.
            // Unless IncludeAssignmentCompleteVoucher is set, only vouchers with a state below
            // 分配完成 are kept. Rows are sorted by date and then Id, newest first.
            var res = DbManger.BizDb.Queryable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db, Ac_Bas_Account_Db>((bill, billDetail, atype) => new JoinQueryInfos(JoinType.Left, bill.Id == billDetail.Mid, JoinType.Inner, billDetail.Aid == atype.Id && atype.Type1 >= 1 && atype.Type1 <= 2))
                .Where(bill => bill.BillDate >= par.BillDateStart && bill.BillDate <= par.BillDateEnd)
                .Where(bill => bill.BillState != Ac_Bill_VoucherState.作废 && bill.RedState == Ac_Bill_VoucherRedState.正常)
                .WhereIF(!par.UserCodeStart.IsNullOrWhiteSpace(), "  atype.usercode >= @atypeUserCodeStart ", new { atypeUserCodeStart = par.UserCodeStart })
                .WhereIF(!par.UserCodeEnd.IsNullOrWhiteSpace(), "  atype.usercode <= @atypeUserCodeEnd ", new { atypeUserCodeEnd = par.UserCodeEnd })
                .WhereIF(par.Type > 0, bill => (int)bill.Type == par.Type)
                .WhereIF(par.VoucherNoStart > 0, bill => bill.VoucherNo >= par.VoucherNoStart)
                .WhereIF(par.VoucherNoEnd > 0, bill => bill.VoucherNo <= par.VoucherNoEnd)
                .WhereIF(!par.Comment.IsNullOrWhiteSpace(), bill => bill.Comment.Contains(par.Comment))
                .WhereIF(!par.DetailComment.IsNullOrWhiteSpace(), (bill, billDetail) => billDetail.Comment.Contains(par.DetailComment))
                .WhereIF(par.CreateIds?.Length > 0, bill => par.CreateIds.Contains(bill.CreateId))
                .WhereIF(!par.IncludeAssignmentCompleteVoucher, bill=> bill.DistributionState < Ac_Bill_VoucherDistribution.分配完成)
                .OrderBy(bill => new { bill.BillDate, bill.Id }, OrderByType.Desc)
                .Select((bill, billDetail, atype) => new FlowDataDistributionListDto
                {
                    VoucherId = bill.Id, //单据id
                    BillDate = bill.BillDate, //单据日期
                    VoucherNo = bill.VoucherNo, //单据序时
                    Type = bill.Type, //凭证字
                    FYear = bill.FYear, //会计年
                    FMonth = bill.FMonth, //会计期间
                    Comment = bill.Comment, //摘要
                    DetailsComment=billDetail.Comment,
                    AUserCode = atype.UserCode, //科目代码
                    AFullName = atype.FullName, //科目名称
                    BorrowTotal = billDetail.BorrowTotal, //借方金额
                    LoanTotal = billDetail.LoanTotal, //贷方金额
                    CreateId = bill.CreateId,
                    BookId = bill.BookId,
                    ReviewedId = bill.ReviewedId,
                    IsLock=bill.IsLock,
                    DistributionState = bill.DistributionState
                }).ToList();

            // An empty list is returned before the formatting and name lookups.
            if (res.Count == 0)
            {
                return res;
            }

            // The voucher type's integer value is used as an index into this array, so (int)Type
            // must be 0 to 4.
            var VoucherType = new[] { "", "记", "收", "付", "转" };
            res.ForEach(x =>
            {
                // For example, Type 1 with VoucherNo 15 gives "记_15".
                x.VoucherNoStr = $"{VoucherType[(int)x.Type]}_{x.VoucherNo}";
                // The year is followed by 年 and the period number by 期, so FMonth 3 ends in "3期".
                x.PeriodStr = $"{x.FYear}年{x.FMonth}期"; //会计期间
            });
            //制单人
            res.SetFullName(s => s.CreateId, s => s.CreateName, BasType.Etype);
            //账套
            res.SetFullName(s => s.BookId, s => s.BookName, BasType.Etype);
            //复核员
            res.SetFullName(s => s.ReviewedId, s => s.ReviewedName, BasType.Etype);

            return res;
        }
 
        /// <summary>
        /// 锁定单据
        /// </summary>
        /// <param name="voucherIds">单据ids</param>
        /// <param name="isLock">true锁定  false解锁</param>
        public ObjResult<bool> VoucherLock(long[] voucherIds,bool isLock)
        {
            // Only rows in the opposite lock state are changed, so ids already in the requested
            // state are not counted. The ids are joined into a comma-separated IN list.
            var count = DbManger.Ado.ExecuteCommand($"UPDATE Ac_Bill_Voucher_Index SET IsLock = {(isLock?1:0)} WHERE ID IN ({string.Join(",",voucherIds)}) AND isLock = {(isLock ? 0 : 1)}");
            // The result is true when at least one voucher changed state. It is false when every
            // id was already in the requested state or matched no row.
            return new ObjResult<bool>(){ data = count>0 };
        }

        /// <summary>
        /// 点击单据号查询凭证明细
        /// </summary>
        public ObjResult<FlowDataDistributionDetailDto> GetBillDetails(long voucherId)
        {
            // This batch holds two statements. The first returns the voucher's cash-project
            // distribution rows with project code, name, direction and amount. The second returns
            // its entry lines with account code and name, debit, credit and comment, in item Id
            // order.
            string sql = @" SELECT pro.UserCode,pro.FullName,pro.Direction,dis.Total
                            FROM Ac_Bill_Voucher_Distribution dis
                            INNER JOIN Ac_Report_Cash_Project_Index pro
                            ON dis.VoucherId = @VoucherId  AND dis.ProjectId = pro.id;
                            SELECT atype.UserCode,atype.FullName,item.BorrowTotal,item.LoanTotal,item.Comment
                            FROM Ac_Bill_Voucher_Item item
                            INNER JOIN Ac_Bas_Account atype
                            ON item.Mid = @VoucherId AND item.Aid = atype.Id ORDER BY item.Id";
            // The two type arguments are matched in order to the two result sets, so the order of
            // the SELECTs must follow them. The rows come back as Item1 and Item2.
            var res = DbManger.Ado.SqlQuery<FlowDataDistributionProjectDetailDto, FlowDataDistributionVoucherDetailDto>(sql, new { VoucherId = voucherId });
            return new ObjResult<FlowDataDistributionDetailDto>() {
                 data = new FlowDataDistributionDetailDto { ProjectDetail = res.Item1,VoucherDetail=res.Item2 }
            };
        }
    }
}
