/*
 * Spreads each voucher's non-fund account amounts across cash-flow project items, stores the
 * result as distribution rows, and marks the voucher as distributed. Execute handles one voucher
 * at a time. It can clear earlier rows first, then skips vouchers with no fund-account lines.
 * CheckCanDistribution computes the fund and project totals into sumData, and ProcessDistribution
 * relies on those totals, so it must run after the check for the same voucher. Both the check and
 * ProcessDistribution build the #TempProjectItem table from
 * GetCreateTempAcReportCashProjectItemSql inside their own SQL batch. The voucherId and sumData
 * fields carry state between these steps.
 */
using Ac.Model.Asset;
using Ac.Model.Bill;
using Ac.Model.CashFlow;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Ac.Business.Core.Bill.Voucher
{
    public class FlowAtuoDistributionService
    {
        /// <summary>
        /// Instance state is per voucher in the loop, so one instance must not run two Execute
        /// calls at once.
        /// </summary>
        private long voucherId;

        //统计数据
        private FlowDataSumDto sumData;

        /// <summary>
        /// Existing distribution rows and the voucher's DistributionState are left in place before
        /// the checks run.
        /// </summary>
        public void Execute(params long[] arrVoucherId) => Execute(false, arrVoucherId);

        public void Execute(bool deleteHistory, params long[] arrVoucherId)
        {
            // An empty array does nothing; vouchers are processed in array order.
            foreach (var item in arrVoucherId)
            {
                // Each voucher is handled on its own; a failure is logged and the rest still run.
                try
                {
                    // The private helpers read this field instead of taking a parameter, so it
                    // must be set before any of them is called.
                    this.voucherId = item;
                    //如果选择重新结算，就删除历史记录
                    if (deleteHistory)
                    {
                        // Removing old rows first also resets DistributionState to 0, so a voucher
                        // that then fails the checks stays undistributed.
                        this.DeleteVoucherFlowData();
                    }
                    //1 检查凭证是否有资金账户
                    if (!this.CheckVoucherHasFundsAccount(voucherId))
                    {
                        // A voucher without fund-account lines is skipped; its state is not
                        // written here, apart from the reset done when deleteHistory is true.
                        continue;
                    }
                    //2 检查是否可以分配
                    if (!this.CheckCanDistribution())
                    {
                        // The voucher is skipped when a fund total exceeds the matching project
                        // total; sumData keeps this voucher's totals until the next check
                        // overwrites it.
                        continue;
                    }
                    //3 执行分配
                    this.ProcessDistribution();

                }
                catch (Exception ex)
                {
                    // The exception is only logged, and the loop moves on to the next voucher.
                    LogTools.Error(ex, null);
                    continue;
                }
            }
        }

        /// <summary>
        /// 检查凭证是否含有资金账户
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        public bool CheckVoucherHasFundsAccount(long voucherId)
        {
            // Type1 1 and 2 mark the fund accounts; the query reads Sid 2 only.
            string sql = @" SELECT TOP 1 1  FROM ac_bill_voucher_item voucher INNER JOIN ac_bas_account atype ON voucher.aid = atype.id
                                          WHERE voucher.mid = @VoucherId   AND atype.sid = 2   AND atype.type1 BETWEEN 1 AND 2 ";
            // The query yields 1 when at least one matching line exists, so the comparison turns
            // that into true.
            return DbManger.Ado.GetInt(sql, new { VoucherId = voucherId }) > 0;
        }

        /// <summary>
        /// 检查是否可以分配
        /// </summary>
        /// <returns></returns>
        private bool CheckCanDistribution()
        {
            // One batch creates the temp table, sums debit and credit over fund-account lines, and
            // sums credit over lines mapped to Direction 1 Type 2 rows (InTotal) and debit over
            // lines mapped to Direction 0 Type 1 rows (OutTotal). A line whose account appears in
            // several temp rows is counted once per row, and ISNULL turns sums over no rows into
            // 0.
            string sql = $@"DECLARE @BorrowTotal NUMERIC(28,10),@LoanTotal NUMERIC(28,10),@InTotal  NUMERIC(28,10),@OutTotal  NUMERIC(28,10);
{GetCreateTempAcReportCashProjectItemSql()}
SELECT @BorrowTotal = SUM(BorrowTotal) ,@LoanTotal = SUM(LoanTotal) FROM Ac_Bill_Voucher_Item voucher JOIN Ac_Bas_Account atype ON voucher.Aid = atype.Id
WHERE voucher.Mid = @VoucherId AND  atype.Sid = 2 AND atype.Type1 BETWEEN 1 AND 2 
SELECT @InTotal = SUM(LoanTotal)    FROM Ac_Bill_Voucher_Item voucher JOIN  #TempProjectItem atype ON voucher.Aid = atype.Aid
WHERE voucher.Mid = @VoucherId AND atype.Direction = 1 AND atype.Type = 2
SELECT @OutTotal = SUM(BorrowTotal) FROM Ac_Bill_Voucher_Item voucher JOIN  #TempProjectItem atype ON voucher.Aid = atype.Aid
WHERE voucher.Mid = @VoucherId AND atype.Direction = 0 AND atype.Type = 1
SELECT BorrowTotal = ISNULL(@BorrowTotal ,0) ,LoanTotal = ISNULL(@LoanTotal ,0) ,InTotal = ISNULL(@InTotal ,0) ,OutTotal = ISNULL(@OutTotal ,0)
DROP TABLE #TempProjectItem";

            // sumData is kept for ProcessDistribution, which relies on this call running first for
            // the same voucher.
            this.sumData = DbManger.Ado.SqlQuerySingle<FlowDataSumDto>(sql, new { VoucherId = this.voucherId });

            //检查是否可以进行分配。
            //规则：借\贷方资金总和小于等于流量项目中资金方向为流入\流出的总和，否则不能进行分配
            if (this.sumData.BorrowTotal > this.sumData.InTotal || this.sumData.LoanTotal > this.sumData.OutTotal)
            {
                // Example: BorrowTotal 100 and InTotal 80 gives false, so no rows are written for
                // the voucher.
                return false;
            }
            // Equal totals pass; ProcessDistribution then keeps the projected amounts uncapped.
            return true;
        }

        /// <summary>
        /// 进行资金流量分配
        /// </summary>
        private void ProcessDistribution()
        {
            // Only non-fund accounts are read; their amounts are what get spread over cash-flow
            // items.
            string sql = @" SELECT  voucher.Aid, SUM(BorrowTotal)BorrowTotal ,SUM(LoanTotal)LoanTotal FROM Ac_Bill_Voucher_Item voucher JOIN  Ac_Bas_Account atype ON voucher.Aid = atype.Id
                            WHERE voucher.Mid = @VoucherId AND  atype.Sid = 2 and atype.Type1 != 1 AND atype.Type1 != 2
                            GROUP BY voucher.Aid";

            //存放数据库数据
            List<FlowDataDetailsDto> data = DbManger.Ado.SqlQuery<FlowDataDetailsDto>(sql, new { VoucherId = this.voucherId });
            //获取流量项目
            string sLoanAid = string.Join(",", data.Where(p => p.LoanTotal != 0).Select(p => p.Aid).Distinct());
            // Ids are joined into a comma list that is placed inside IN (...) below; Distinct is
            // applied even though the query already groups by Aid.
            string sBrrorAid = string.Join(",", data.Where(p => p.BorrowTotal != 0).Select(p => p.Aid).Distinct());

            //生成临时表获取临时的流量项目数据
            StringBuilder sbSql = new StringBuilder(1300);
            // The temp table is created in the same batch so the following SELECTs can read it.
            sbSql.Append(GetCreateTempAcReportCashProjectItemSql());
            // An empty id list would make IN () invalid, so a query returning no rows keeps the
            // two result sets in order.
            if (!(sLoanAid).IsNullOrWhiteSpace())
            {
                // First result set (Item1): project rows with Direction 1 Type 2 for accounts with
                // credit amounts, the same filter used for InTotal.
                sbSql.AppendLine($"SELECT ProjectId, Aid FROM #TempProjectItem pro WHERE pro.Sid = 2 AND pro.Direction = 1 AND pro.Type = 2 AND pro.Aid IN ({sLoanAid}) ;");
            }
            else
            {
                sbSql.AppendLine(@"SELECT ID FROM(SELECT 0 AS ID )T WHERE T.ID > 0;");
            }
            if (!(sBrrorAid).IsNullOrWhiteSpace())
            {
                // Second result set (Item2): project rows with Direction 0 Type 1 for accounts
                // with debit amounts, matching OutTotal.
                sbSql.AppendLine($"SELECT ProjectId, Aid FROM #TempProjectItem pro WHERE pro.Sid = 2 AND pro.Direction = 0 AND pro.Type = 1 AND pro.Aid IN ({sBrrorAid}) ;");
            }
            else
            {
                sbSql.AppendLine(@"SELECT ID FROM(SELECT 0 AS ID )T WHERE T.ID > 0;");
            }
            // CREATE TABLE would fail on a later batch if a #TempProjectItem from this one were
            // still in the session.
            sbSql.Append(" DROP TABLE #TempProjectItem;");

            //临时流量项目
            Tuple<List<FlowDataDetailsDto>, List<FlowDataDetailsDto>> tempPro = DbManger.Ado.SqlQuery<FlowDataDetailsDto, FlowDataDetailsDto>(sbSql.ToString(), null);


            //生产分配实体 【预期分配的数据】
            List<Ac_Bill_Voucher_Distribution_Db> distributionByLoanTotal = data.Where(p => p.LoanTotal != 0).Join(tempPro.Item1, v => v.Aid, i => i.Aid, (v, i) => new Ac_Bill_Voucher_Distribution_Db { ProjectId = i.ProjectId, Total = v.LoanTotal })
                                                                                .GroupBy(p => p.ProjectId)
                                                                                .Select(g => new Ac_Bill_Voucher_Distribution_Db
                                                                                {
                                                                                    ProjectId = g.Key,
                                                                                    Total = g.Sum(t => t.Total)
                                                                                })
                                                                                .ToList();

            // An account mapped to several project items adds its full amount to each of them.
            // Example: a debit of 40 on an account mapped to items A and B gives A 40 and B 40.
            // Amounts are then summed per project.
            List<Ac_Bill_Voucher_Distribution_Db> distributionByBorrorTotal = data.Where(p => p.BorrowTotal != 0).Join(tempPro.Item2, v => v.Aid, i => i.Aid, (v, i) => new Ac_Bill_Voucher_Distribution_Db { ProjectId = i.ProjectId, Total = v.BorrowTotal })
                                                          .GroupBy(p => p.ProjectId)
                                                          .Select(g => new Ac_Bill_Voucher_Distribution_Db
                                                          {
                                                              ProjectId = g.Key,
                                                              Total = g.Sum(t => t.Total)
                                                          })
                                                          .ToList();
            //实际分配结果
            List<Ac_Bill_Voucher_Distribution_Db> actualDistributionByLoanTotal = new List<Ac_Bill_Voucher_Distribution_Db>();
            // Each list is filled by exactly one of the branches below.
            List<Ac_Bill_Voucher_Distribution_Db> actualDistributionByBorrorTotal = new List<Ac_Bill_Voucher_Distribution_Db>();

            // When the counterpart total exceeds the fund debit, items are filled smallest first
            // until the fund amount is used up.
            if (distributionByLoanTotal.Count() > 0 && this.sumData.BorrowTotal < this.sumData.InTotal)
            {
                // Example: fund debit 60 and one item projected at 90 gives that item 60.
                if (distributionByLoanTotal.Count() == 1)
                {
                    // A single item simply takes the whole fund amount.
                    distributionByLoanTotal[0].Total = this.sumData.BorrowTotal;
                    // The cap is written into the projected list before copying, so both lists
                    // hold the capped value.
                    actualDistributionByLoanTotal = ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByLoanTotal);
                }
                else
                {
                    // Running total of item amounts, taken in ascending order.
                    decimal tempSum = 0.0M;
                    // Example: fund 100, items 30, 50, 80 give 30, 50 and a last item of 100 - 80
                    // = 20; the rest get nothing.
                    foreach (var item in ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByLoanTotal).OrderBy(p => p.Total))
                    {
                        tempSum += item.Total;

                        // The comparison is strict. Example: fund 80 and items 30, 50 gives 30
                        // (sum 30 < 80), then 50 reaches the else branch with 80 - 30 = 50 and the
                        // loop stops.
                        if (this.sumData.BorrowTotal > tempSum)
                        {
                            actualDistributionByLoanTotal.Add(item);
                        }
                        else
                        {
                            // The fund amount left before this item, which becomes the item's
                            // capped share.
                            item.Total = this.sumData.BorrowTotal - (tempSum - item.Total);
                            actualDistributionByLoanTotal.Add(item);
                            // Larger items not yet reached get no row at all.
                            break;
                        }
                    }
                }
            }
            else
            {
                // Reached when there are no items, or when BorrowTotal is not below InTotal; after
                // CheckCanDistribution that means the two are equal.
                actualDistributionByLoanTotal = ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByLoanTotal);
            }



            // Same capping for the credit side against the fund credit total.
            if (distributionByBorrorTotal.Count() > 0 && this.sumData.LoanTotal < this.sumData.OutTotal)
            {

                // Mirrors the credit-side logic: debit-side project amounts are capped by the fund
                // credit total LoanTotal.
                if (distributionByBorrorTotal.Count() == 1)
                {
                    distributionByBorrorTotal[0].Total = this.sumData.LoanTotal;
                    actualDistributionByBorrorTotal = ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByBorrorTotal);
                }
                else
                {
                    decimal tempSum = 0.0M;
                    foreach (var item in ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByBorrorTotal).OrderBy(p => p.Total))
                    {
                        tempSum += item.Total;

                        // Strict comparison as above; an item that reaches LoanTotal exactly keeps
                        // its own amount and ends the loop.
                        if (this.sumData.LoanTotal > tempSum)
                        {
                            actualDistributionByBorrorTotal.Add(item);
                        }
                        else
                        {
                            // Example: LoanTotal 70 and items 20, 60 gives 20, then 70 - 20 = 50.
                            item.Total = this.sumData.LoanTotal - (tempSum - item.Total);
                            actualDistributionByBorrorTotal.Add(item);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Projected amounts are kept as they are when there are no items or when LoanTotal
                // equals OutTotal.
                actualDistributionByBorrorTotal = ObjectMapper.MappingList<Ac_Bill_Voucher_Distribution_Db>(distributionByBorrorTotal);
            }

            //实际分配的结果集合
            var actualDistribution = actualDistributionByLoanTotal.Union<Ac_Bill_Voucher_Distribution_Db>(actualDistributionByBorrorTotal).ToList();

            // The user id is read once and stamped on every row.
            int userId = LoginUserInfo.UserID;

            foreach (var item in actualDistribution)
            {
                // Each row gets a fresh id, because rows are built in memory and not read back
                // from the table.
                item.Id = IdTools.NextId();
                item.EId = userId;
                item.CreateDate = DateTime.Now;
                // VoucherId links the rows to the voucher, which lets DeleteVoucherFlowData remove
                // them on a later run with deleteHistory.
                item.VoucherId = this.voucherId;
            }

            // With nothing to insert the state is left unchanged.
            if (actualDistribution.Count() == 0) return;

            //批量插入
            DbManger.InsertableList(actualDistribution);

            //更新凭证分配状态为已分配
            this.UpdateVoucherDistributionState(2);
        }

        /// <summary>
        ///  更新凭证资金流量分配状态
        /// </summary>
        /// <param name="distributionState"></param>
        private void UpdateVoucherDistributionState(int distributionState = 0)
        {
            // Both values are written into the statement text; the default argument writes 0.
            DbManger.Ado.ExecuteCommand($"UPDATE Ac_Bill_Voucher_Index SET DistributionState = {distributionState} WHERE ID = {this.voucherId} ");
        }

        /// <summary>
        /// Deletes every distribution row for the current voucherId and then resets
        /// DistributionState to 0. It must run after voucherId is set.
        /// </summary>
        private void DeleteVoucherFlowData()
        {
            DbManger.Deleteable<Ac_Bill_Voucher_Distribution_Db>(p => p.VoucherId == this.voucherId);
            this.UpdateVoucherDistributionState();
        }

        /// <summary>
        /// 生成临时表的sql语句
        /// </summary>
        /// <returns></returns>
        private string GetCreateTempAcReportCashProjectItemSql()
        {
            // Parent accounts linked to a cash item are expanded to their leaf accounts by TypeId
            // prefix, and the direct links are added as well; the table must be dropped by the
            // caller's batch.
            return @"CREATE TABLE #TempProjectItem (
	ProjectId			 BIGINT 				  NOT NULL , 
	[Sid]				 INT				      NOT NULL , 
	Direction			 BIT					  NOT NULL , 
	[Type]				 INT					  NOT NULL , 
	Aid					 INT					  NOT NULL  
	)
IF EXISTS( SELECT TOP 1 1 FROM Ac_Report_Cash_Project_Item a join Ac_Bas_Account b ON a.aid = b.id AND b.SonNum > 0 WHERE a.Sid = 2 AND b.Sid = 2)
BEGIN
	INSERT INTO #TempProjectItem (ProjectId,Sid,Direction,Type,Aid)
	SELECT a1.Mid AS ProjectId , a1.Sid ,a1.Direction,a1.Type, b1.Id AS Aid  FROM (
	SELECT a.*, b.typeid,b.FullName FROM Ac_Report_Cash_Project_Item a JOIN Ac_Bas_Account b ON a.aid = b.id AND b.SonNum > 0  WHERE a.Sid = 2 AND b.Sid = 2
	) a1 JOIN Ac_Bas_Account b1 ON b1.TypeId like a1.typeid +'%' AND b1.Sid = 2 AND b1.SonNum = 0
	UNION ALL
	SELECT Mid AS ProjectId,Sid,Direction,Type,Aid FROM Ac_Report_Cash_Project_Item WHERE Sid = 2
END
ELSE
BEGIN
    INSERT INTO #TempProjectItem (ProjectId,Sid,Direction,Type,Aid)
	SELECT Mid AS ProjectId,Sid,Direction,Type,Aid FROM Ac_Report_Cash_Project_Item WHERE Sid = 2
END
";
        }
    }
}
