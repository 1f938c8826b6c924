/*
 * Resets the accounting data, keeping or clearing each area according to the flags in
 * SystemReconstructionParams. ReBuild stores the parameters, then calls step methods that either
 * change the database at once (initial balances, cash-flow totals) or append T-SQL to the shared
 * sql field. That text first clears the history tables and creates the temp table #TempId, which
 * each voucher step empties and refills with the ids it deletes; the text ends by dropping it. The
 * whole batch runs in one call, then the periods are reset and their caches invalidated.
 */
using System.Linq;
using Ac.IBusiness.BasicSet;
using Ac.Model.QueryParams;
using Ac.Model.Asset;
using Ac.Core.Cache;
using Models;


namespace Ac.Business.TypeS.BasicSet
{
    /// <summary>
    /// 重构系统
    /// </summary>
    public partial class SystemReconstructionService : ISystemReconstructionService
    {
        /// <summary>
        /// Set by ReBuild and read by every step method, so the steps can only run after it has
        /// been assigned.
        /// </summary>
        private SystemReconstructionParams buildParams;
        /// <summary>
        /// Holds the batch text that the step methods append to; ReBuild executes it once.
        /// </summary>
        string sql = string.Empty;

        public ObjResult<bool> ReBuild(SystemReconstructionParams buildParams)
        {
            this.buildParams = buildParams;

            // Runs straight away, outside the batch, so the initial balance tables are emptied
            // before the batch is even built.
            RetainInitialAccountingData();

            sql += @" truncate table Ac_Bas_Finance_Init_History
                truncate table Ac_Bas_Finance_Init_Item_History
                truncate table Ac_Bill_Voucher_Index_History
                truncate table Ac_Bill_Voucher_Item_History
                TRUNCATE TABLE Ac_Report_Cash_Project_History
                TRUNCATE TABLE Ac_Bill_Voucher_Distribution_History
                update Ac_Sys_Config set ConfigValue = '' WHERE ConfigKey = 'AnnualBalanceDate'
                CREATE TABLE #TempId (id BIGINT) ";

            // Has to come after the text that creates #TempId, because it truncates and fills that
            // table.
            DeleteVoucher();

            //2.2 删除手工单  
            RetainHandVoucher();

            //2.3 删除单据生成的凭证
            RetainBillCreateVoucher();

            //处理固定资产
            HandlingAssets();

            //2.5 资金流水处理
            RetainFlowInitData();

            //2.7 出纳处理
            //主要就是将相关期间恢复成未启用状态
            CashierProcess();

            sql += @" DROP TABLE #TempId  ";
            // Sends everything appended since the start of ReBuild as one command.
            DbManger.Ado.ExecuteCommand(sql);

            //4.修改期间信息
            //修改账套期间表为重启状态，
            //1、iscurrent = 0
            //2、IsMonthEnd = 0
            PeriodSetInint();

            return new ObjResult<bool>(true);
        }

        private void RetainInitialAccountingData()
        {
            //1.1 期初会计模块（凭证、科目）
            if (!buildParams.RetainInitialAccountingData)
            {
                DbManger.TruncateTable<Ac_Bas_Finance_Init_Db>();
                DbManger.TruncateTable<Ac_Bas_Finance_Init_Item_Db>();
            }
        }

        private void DeleteVoucher()
        {
            if (!buildParams.RetainHandVoucher)
            {
                // This takes manual vouchers (SourceType 0) whose BillState is neither 0 nor 3.
                sql += @"
                TRUNCATE TABLE #TempId 
                INSERT INTO #TempId  ( id )
                SELECT Id FROM Ac_Bill_Voucher_Index WHERE BillState != 0 AND SourceType = 0 AND BillState != 3
                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId); 
                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Distribution WHERE VoucherId IN (SELECT Id FROM #TempId); ";
            }
        }

        /// <summary>
        /// Uses the same flag as DeleteVoucher and runs right after it, with a wider filter: every
        /// manual voucher not in BillState 3, including state 0. The four related tables are
        /// cleared for those ids.
        /// </summary>
        private void RetainHandVoucher()
        {
            if (!buildParams.RetainHandVoucher)
            {
                sql += @"
                TRUNCATE TABLE #TempId 
                INSERT INTO #TempId  ( id )
                SELECT Id FROM Ac_Bill_Voucher_Index WHERE SourceType = 0 AND BillState != 3
                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId); 
                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Distribution WHERE VoucherId IN (SELECT Id FROM #TempId); ";
            }
        }

        /// <summary>
        /// Picks vouchers with SourceType 1 or 3 that are not in BillState 3 and removes their
        /// index, item, relation and distribution rows.
        /// </summary>
        private void RetainBillCreateVoucher()
        {
            if (!buildParams.RetainBillCreateVoucher)
            {
                sql += @"
                TRUNCATE TABLE #TempId
                INSERT INTO #TempId  ( id )
                SELECT Id FROM Ac_Bill_Voucher_Index WHERE SourceType IN (1,3) AND BillState != 3
                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Distribution WHERE VoucherId IN(SELECT Id FROM #TempId); ";
            }
        }

        private void RetainFlowInitData()
        {
            if (!buildParams.RetainFlowInitData)
            {
                // Runs at once rather than in the batch, and only touches rows whose
                // AccumulateTotal is not already 0.
                DbManger.Updateable<Ac_Report_Cash_Project_Index_Db>()
                    .SetColumns(p => p.AccumulateTotal == 0)
                    .Where(p => p.AccumulateTotal != 0).ExecuteCommand();
            }
        }

        //期间
        private void PeriodSetInint()
        {
            // Clears the current and month-end flags on every Sid 2 period, then drops the cached
            // period and cashier-period data for set 2 so later reads see the reset.
            DbManger.Updateable<Ac_Bas_Period_Db>()
                .SetColumns(p => p.IsCurrent == false)
                .SetColumns(p => p.IsMonthEnd == false)
                .Where(p => p.Sid == 2)
                .ExecuteCommand();

            CacheManager.InvalidPeriod(2);
            CacheManager.InvalidCashierPeriod(2);
        }

        private void CashierProcess()
        {
            if (!buildParams.RetainCashierInitData)
            {
                //3.3删除出纳模块期初设置–若勾选删除
                sql += @"
                TRUNCATE TABLE Ac_Bas_Cashier_Account_Init
                TRUNCATE TABLE Ac_Bas_Cashier_Bank_Init
                TRUNCATE TABLE Ac_Bas_Cashier_Bank_Init_Item ";
            }

            if (!buildParams.RetainCashierBillData)
            {
                //3.4单据处理 若勾选删除，则清空
                sql += @"
                TRUNCATE TABLE Ac_Bill_Cashier_Journal
                TRUNCATE TABLE Ac_Bill_Cashier_Account
                TRUNCATE TABLE Ac_Bill_Voucher_Cashier ";
            }

            // Appended whatever the flags say: every cashier period is disabled, and the cashier
            // month-end and current markers are cleared on all periods.
            sql += @" UPDATE Ac_Bas_Cashier_Period SET IsEnable = 0 
                      UPDATE Ac_Bas_Period SET IsMonthEndCashier = 0 WHERE IsMonthEndCashier = 1 
                      UPDATE Ac_Bas_Period SET IsCurrentCashier = 0 WHERE IsCurrentCashier = 1 ";
        }
    }
}
