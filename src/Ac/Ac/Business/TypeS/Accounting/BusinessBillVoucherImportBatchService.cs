/*
 * Lets users pick business bills and create, delete or list accounting vouchers for them in
 * batches. CreateVouchers validates the request and rejects it if any picked bill already has a
 * SourceType 1 relation to a voucher. It also refuses three summary types when picked gathering
 * bills show an unsettled amount, then groups bills by type and hands each group to
 * CreateVoucherService, adding up that service's counts. DeleteVouchers removes the linked
 * vouchers with their items, relations and distributions, but only while their bill, review and
 * sign states are all 0. QueryBillHead builds a paged bill-head query whose joins and filters
 * depend on whether bills with vouchers, without vouchers or both are wanted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Business.Core;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Accounting;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Business.Core.Extension;
using SqlSugar;
using Ac.Business;
using System;
using Ac.Model.Enum.Bill;

namespace Ac.Business.TypeS.Accounting
{
    /// <summary>
    /// Has no fields; each method works only from its arguments and DbManger.
    /// </summary>
    public class BusinessBillVoucherImportBatchService : IBusinessBillVoucherImportBatchService
    {
        #region 批量生成凭证
        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="par">单据引入参数</param>
        /// <returns>执行结果</returns>
        public ObjResult< BatcheCreateVoucherResponseDto> CreateVouchers(BatcheCreateVoucherRequestDto par)
        {
	        #region 参数验证

	        if (par == null) return ObjResult<BatcheCreateVoucherResponseDto>.Error("par参数为null");
	        // A SummaryType left at its enum default counts as missing; the checks stop at the
	        // first failure and return an error result instead of throwing.
	        if (par.SummaryType == default(VoucherSummaryType)) return ObjResult<BatcheCreateVoucherResponseDto>.Error("汇总方式不存在");
	        if (par.Bills == null|| par.Bills.Count==0) return ObjResult<BatcheCreateVoucherResponseDto>.Error("单据为空");

	        #region 验证单据是否已生成凭证

	        // Builds an inline table of (billtype, BillNumberid) pairs joined by UNION ALL, so one
	        // query checks every picked bill; e.g. bills (5,10) and (7,12) give select 5 as
	        // billtype,10 as BillNumberid UNION ALL select 7,12.
	        var sql = new StringBuilder(500);
	        sql.Append("select top 1 1 from Ac_Bill_Voucher_Relation a where exists (\r\n\t                select top 1 1 from ( ");
	        int i = 0;
            foreach (var item in par.Bills )
            {
	            // Only the first select names its columns, because UNION ALL takes its column
	            // names from the first branch.
	            sql.Append(i == 0 ? $" select {item.BillType} as billtype,{item.BillNumberId} as BillNumberid " :
		                                   $"  UNION ALL select {item.BillType} ,{item.BillNumberId} ");
	            i++;
            }
            // A relation counts only when it has SourceType 1 and a positive VoucherId; top 1 1
            // yields the value 1 as soon as one such match exists.
            sql.Append(" ) b where a.BillType = b.billtype and a.BillNumberId = b.BillNumberid and a.SourceType = 1 and a.VoucherId > 0 )");
	        var result = DbManger.Ado.GetInt(sql.ToString());
            // A result of 1 means at least one bill already has a voucher; any other value lets
            // creation go on.
            if (result == 1)
            {
	            return ObjResult<BatcheCreateVoucherResponseDto>.Error("存在单据已生成凭证，请重新查询后在选择");
            }

	        #endregion

	        #region 验证付款单选中的时候不能选择按结算单位汇总和单笔汇总生成凭证
	        // The over-settlement check runs only when at least one gathering bill is picked.
	        var isHaveGatheringBill = par.Bills.Any(p => p.BillType == (int)BillType.GatheringBill);
	        if (isHaveGatheringBill)
	        {
		        #region 付款单按结算单位汇总生成凭证，当有按单结算且结算大于原单金额，付款单按结算单位汇总生成凭证
                // Only these three summary types are checked; any other summary type skips the
                // query.
                if(par.SummaryType == VoucherSummaryType.SummarySettleUnit || par.SummaryType == VoucherSummaryType.SummarySettle|| par.SummaryType == VoucherSummaryType.SummaryCase )
                {
                    // Sums TotalMoney - CompleteTotal + PreferenceMoney over the picked gathering
                    // bills that have a non-zero SettleStyle and a positive TotalMoney -
                    // CompleteTotal - PreferenceMoney, with CompleteTotal summed per bill from
                    // Bill_CompleteTotal; bills with no Bill_CompleteTotal row drop out through
                    // the inner join.
                    var is_One= DbManger.Ado.GetDecimal(
                    $@"select  sum(A.TotalMoney-B.CompleteTotal+A.PreferenceMoney )AS Total from Bill_ARAPIndex A
                    INNER JOIN (select MoneyBillNumberID,SUM(CompleteTotal) CompleteTotal,SUM(NCompleteTotal) NCompleteTotal 
                    from Bill_CompleteTotal GROUP BY  MoneyBillNumberID) B ON B.MoneyBillNumberID=A.BillNumberId 
                    where a.BillNumberId in ({string.Join(",", par.Bills.Where(p => p.BillType == (int)BillType.GatheringBill).Select(p => p.BillNumberId))}) and A.SettleStyle<>0 AND A.TotalMoney-B.CompleteTotal-A.PreferenceMoney>0");
                    // Any non-zero sum, positive or negative, rejects the whole request before any
                    // voucher is created.
                    if (is_One != 0)
                        return ObjResult<BatcheCreateVoucherResponseDto>.Error("本次所勾选的付款单，有按单结算但是结算超过原单金额付款的情况，\n" +
                            "不能按当前汇总方式生成凭证，请选择按单据逐一生成或按结算单位汇总生成！");
                }
		        #endregion
	        }
	        #endregion
	        #endregion

	        // Counts from every bill-type group are added into this one response.
	        var result_ = new BatcheCreateVoucherResponseDto();
	        
            //生成凭证
            foreach (var ls in par.Bills.GroupBy(p => new {p.BillType}))
            {
	            // A new service for each bill type keeps errorCount and successCount scoped to
	            // that group; e.g. three bills of type 5 and two of type 7 give two separate
	            // calls.
	            var billSrv = new CreateVoucherService();

	            try
	            {
                    billSrv.CreateVouchers(ls.Key.BillType, par.SummaryType, ls.Select(p => p.BillNumberId).ToArray(),
			            false);
	            }
	            catch ( System.Exception err)
	            {
		            // An exception in one group is logged and swallowed so the other groups still
		            // run; the counts read next are whatever that service had reached.
		            LogTools.Error(err, $"单据批量引入凭证异常-批量引入凭证异常：单据类型{ls.Key.BillType}");
	            }
			    // errorCount goes into FiilCount and successCount into SuccessCount, so both
			    // totals span all groups.
			    result_.FiilCount += billSrv.errorCount;
			    result_.SuccessCount += billSrv.successCount;
                   
            }
            // The result is returned as a success even when some or all vouchers failed, so
            // callers must read the counts.
            return new ObjResult<BatcheCreateVoucherResponseDto>(result_);
        }

        #endregion

        /// <summary>
        /// 批量删除凭证
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public  ObjResult<bool> DeleteVouchers(List<BatcheCreateVoucherBillRequestDto> par)
        {
	        // Same inline table of bill pairs as in CreateVouchers, used here to find the vouchers
	        // to remove.
	        StringBuilder sql = new StringBuilder(500);
	        int i = 0;
	        foreach (var item in par)
	        {
		        sql.Append(i == 0 ? $" select {item.BillType} as billtype,{item.BillNumberId} as BillNumberid " :
			                   $"  UNION ALL select {item.BillType} ,{item.BillNumberId} ");
		        i++;
	        }

	        // Collects into #TempId the ids of vouchers linked to the given bills through
	        // SourceType 1 relations, keeping only those with BillState, ReviewedState and
	        // SignState all 0. Vouchers that fail this test are left in place and are not
	        // reported. The voucher index, items (by Mid), relations and distributions are then
	        // deleted by those ids, and the temp table is dropped.
	        var sqls = $@"select c.Id INTO #TempId from Ac_Bill_Voucher_Index c join
                             Ac_Bill_Voucher_Relation a on c.Id = a.VoucherId where exists (
	                            select top 1 1 from (
	                            {sql}
	                            ) b where a.BillType = b.billtype and a.BillNumberId = b.BillNumberid and a.SourceType = 1 and a.VoucherId > 0
                            )
                            and c.BillState = 0 AND c.ReviewedState = 0 AND c.SignState = 0
                            DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId) ;
                            DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId) ;
                            DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId) ;
                            DELETE Ac_Bill_Voucher_Distribution  WHERE VoucherId IN (SELECT Id FROM #TempId) ;
                            DROP TABLE #TempId ";
	        // All deletes run in one transaction. On failure the work is rolled back and logged,
	        // and the method returns an error.
	        try
	        {
		        DbManger.Ado.BeginTran();
		        DbManger.Ado.ExecuteCommand(sqls);
		        DbManger.Ado.CommitTran();
	        }
	        catch (Exception err)
	        {
		        DbManger.Ado.RollbackTran();
		        LogTools.Error(err, "单据批量引入凭证异常-批量删除凭证异常");
		        return ObjResult<bool>.Error("批量删除凭证异常");
	        }
	        // When no voucher matches, the deletes touch no rows and true is still returned.
	        return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 查询单据头
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public PageInfoDto< BusinessBillVoucherImportBatchHeadDto> QueryBillHead(BusinessBillVoucherImportBatchQueryParams par)
        {
	        // field, join and whereSql are filled separately and then placed into the SELECT
	        // template below.
	        var field = new StringBuilder();
	        var whereSql = new StringBuilder();
	        var join = new StringBuilder();
	        // Keeps only the comma-separated BillTypes entries that parse as int after trimming;
	        // e.g. ' 1, x,3' becomes '1,3'. A null value, or one with no valid entry, gives an
	        // empty list.
	        var billTypes = string.Join(",", (par.BillTypes ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out _)));
	        // Drafts and red-word bills are always excluded, and the date range includes both
	        // ends.
	        whereSql.Append($@" a.BillDate >= @billDateStart AND a.BillDate <= @billDateEnd AND a.BillType IN ({billTypes}) AND a.Draft = 0 AND a.RedWord = 0 ");

	        // -1 means no FinanceReview filter; any other value is compared as given.
	        whereSql.AppendIf(par.IsFinanceReview != -1, $" AND a.FinanceReview = {par.IsFinanceReview}");
            // The text is bound as a parameter and wrapped in % on the SQL side, so it matches
            // anywhere in Explain or Comment.
            whereSql.AppendIf(!par.Explain.IsNullOrWhiteSpace(), " AND a.Explain LIKE  '%'+@strExplain+'%' ");
            whereSql.AppendIf(!par.Comment.IsNullOrWhiteSpace(), " AND a.Comment LIKE '%'+@strComment+'%' ");


	        // IsImportVoucher picks one of three modes: 1 keeps only bills with no SourceType 1
	        // relation. 0 left-joins relation and voucher, so every bill appears flagged 0 or 1.
	        // Any other value uses inner joins, so only bills that have a voucher appear.
	        if (par.IsImportVoucher != 1)
	        {
		        // IsImportVoucher is 1 whenever a voucher row was matched, and 0 when the left
		        // join found none.
		        field.Append(
			        " , c.id AS VoucherId , c.TypeNo ,CASE WHEN ISNULL(c.id,0) = 0 THEN 0 ELSE 1 END AS IsImportVoucher ");
		       
		        join.AppendFormat($@"
                {(par.IsImportVoucher == 0 ? "LEFT ": string.Empty)} JOIN dbo.Ac_Bill_Voucher_Relation b ON  b.BillType = a.BillType  AND  b.BillNumberId = a.BillNumberId AND b.SourceType = 1
                {(par.IsImportVoucher == 0 ? "LEFT ": string.Empty)} JOIN dbo.Ac_Bill_Voucher_Index c ON c.Id = b.VoucherId AND c.SourceType = 1");
	        }
	        else
	        {
		        whereSql.Append("AND NOT EXISTS(SELECT TOP 1 1 FROM dbo.Ac_Bill_Voucher_Relation ar WHERE ar.BillType = a.BillType AND ar.BillNumberId = a.BillNumberId AND ar.SourceType = 1)");
	        }

            // Each join passes a filter id list, a kind number (2 for both trader columns, 3 for
            // EID, 9 for DID) and the current user to F_BaseGetAllManagerBaseTypeId, keeping only
            // rows whose id it returns.
            join.Append(" JOIN dbo.F_BaseGetAllManagerBaseTypeId(@dealbid,2,@userId) rb ON rb.ID = a.DealBID \r\n            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@btypeid,2,@userId) rb1 ON rb1.ID = a.BID\r\n            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@etypeid,3,@userId) re ON re.ID = a.EID\r\n            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@dtypeid,9,@userId) rd ON rd.ID = a.DID ");
	        string orderBy;
            // Each sort ends with BillCode to break ties; an unknown SortCondition throws instead
            // of returning a page.
            switch (par.SortCondition)
	        {
		        case (int)VoucherBillSortCondition.SortConditionByName:
			        orderBy = "BillName , BillDate , BillCode";
			        break;
		        case (int)VoucherBillSortCondition.SortConditionByNameDesc:
			        orderBy = "BillName DESC , BillDate DESC , BillCode DESC";
			        break;
		        case (int)VoucherBillSortCondition.SortConditionByDate:
			        orderBy = "BillDate , BillCode";
			        break;
		        case (int)VoucherBillSortCondition.SortConditionByDateDesc:
			        orderBy = "BillDate DESC , BillCode DESC";
			        break;
		        default:
			        throw new NotImplementedException("排序类型不支持");
	        }

	        // {0} takes the optional voucher columns, {1} the joins and {2} the where text.
	        var sqlSb = string.Format(@"SELECT a.BillNumberId,a.BillType, a.totalmoney,a.BillDate,a.BillCode,a.EID,a.DID,a.DealBID,a.BID,a.Comment,a.Explain,a.FinanceReview as IsFinanceReview, d.BillName
                {0} FROM V_BillIndexTable a join Sys_BillName d ON a.BillType = d.BillType {1} WHERE {2}", field, join, whereSql);

	        var par_lst = new List<SugarParameter>();
	        const string str_null = "";
	        // Null filter lists are bound as empty strings, so every parameter named in the SQL
	        // has a value.
	        par_lst.Add(new SugarParameter("@userId", LoginUserInfo.UserID.ToString()));
	        par_lst.Add(new SugarParameter("@billDateStart", par.BillDateStart));
	        par_lst.Add(new SugarParameter("@billDateEnd", par.BillDateEnd));
	        par_lst.Add(new SugarParameter("@dtypeid", par.Dids ?? str_null));
	        par_lst.Add(new SugarParameter("@etypeid", par.Eids ?? str_null));
	        par_lst.Add(new SugarParameter("@dealbid", par.Bids ?? str_null));
	        par_lst.Add(new SugarParameter("@btypeid", par.BsettlementIds ?? str_null));
	        par_lst.Add(new SugarParameter("@strComment", par.Comment ?? str_null));
	        par_lst.Add(new SugarParameter("@strExplain", par.Explain ?? str_null));
	        var rps = new PageInfoDto<BusinessBillVoucherImportBatchHeadDto>();

	        var intCount = 0;
	        // SqlSugar applies the ordering and paging around the composed query; intCount
	        // receives the total row count before paging.
	        rps.Data = DbManger.SqlQueryable<BusinessBillVoucherImportBatchHeadDto>(sqlSb).AddParameters(par_lst)
		        .OrderBy(orderBy).ToPageList(par.PageIndex, par.PageSize, ref intCount);

			rps.RowCount = intCount;
			rps.PageIndex = par.PageIndex;
			rps.PageSize = par.PageSize;
            // With no rows the display-name lookups are skipped.
            if (intCount == 0) return rps;
            // Fills display names for the two trader ids, the staff id and the storehouse id from
            // base-info lookups.
            BaseInfoDisplayService.SetFullName<BusinessBillVoucherImportBatchHeadDto, int, string>(rps.Data, 
	            s => s.BID, s => s.BFullName, BasType.GetBasTrader);
            BaseInfoDisplayService.SetFullName<BusinessBillVoucherImportBatchHeadDto, int, string>(rps.Data, 
	            s => s.DealBID, s => s.DealFullName, BasType.GetBasTrader);
            BaseInfoDisplayService.SetFullName<BusinessBillVoucherImportBatchHeadDto, int, string>(rps.Data, 
	            s => s.EID, s => s.EFullName, BasType.GetBasStaff);
            BaseInfoDisplayService.SetFullName<BusinessBillVoucherImportBatchHeadDto, int, string>(rps.Data, 
	            s => s.DID, s => s.DFullName, BasType.GetBasStorehouse);

            return rps;
        }
    }
}
