/*
 * Closes and reopens accounting periods for the account set identified by Sid. Closing runs a
 * chain of checks. Each check returns an ObjResult<bool>, and a false value stops the chain and
 * carries its message. When the checks pass, the current-period flag moves forward, and next
 * year's periods are created when month 12 is closed. CancelClosing checks that the system is open
 * and that the period is neither month 1 nor the start month. It then moves the flag back to a
 * selected period in one SQL batch. Both paths clear the period cache for the Sid after writing,
 * so later cache reads see the new current period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.Bill;
using Ac.Model.Enum.Bill;
using Models;
using SqlSugar;
using Ac.Business.Core.Bill;
using System.Data;
using Ac.Business.Core.Extension;
using Ac.Model.Cache;
using Ac.Business.Core;
namespace Ac.Business.TypeS.Accounting
{
    /// <summary>
    /// 账期结账类
    /// </summary>
    public partial class ClosingService : IClosingService
    {
        /// <summary>
        /// The field is filled once per instance from the period cache for key 2 and is not keyed
        /// by the caller's Sid, so the start-month check in CancelClosing reads the caller's own
        /// period instead.
        /// </summary>
        private Ac.Model.Cache.Ac_Bas_Period_Cache currentPeriod = CachePeriod.GetData(2);

        #region 反结账
        /// <summary>
        /// 反结账
        /// </summary>
        public ObjResult<bool> CancelClosing(ClosingDto par)
        {
            //验证系统开账
            ObjResult<bool> objRes = CheckBilling(par);
            // A system that is not open stops the cancel at once, and the returned result already
            // carries the 系统未开账 message.
            if (!objRes.data)
            {
                return objRes;
            }
            //当期的账期为会计年的第一期，不能反结账
            if (par.FMonth == 1)
            {
                // Only par.FMonth is compared with 1 here; the start-month test below compares year
                // and month against the database.
                return new ObjResult<bool>(false) { message = "当期是当前年度的第一期" };
            }
            //验证当期是否是开账期间
            Ac_Bas_Period_Cache sidPeriod = CachePeriod.GetData(par.Sid);
            // sidPeriod is the caller's current period from the cache. When the database marks
            // that same year and month as the start month, there is no earlier period to reopen,
            // so the cancel is refused.
            if (DbManger.Queryable<Ac_Bas_Period_Db>().Any(p => p.Sid == par.Sid && p.FYear == sidPeriod.FYear && p.FMonth == sidPeriod.FMonth && p.IsStartMonth == true))
            {
                return new ObjResult<bool>(false) { message = "当前期间已为第一个期间，不能再反结账！" };
            }

            //设置物理期IsCurrent字段为1的记录值
            MonthlyFSettlement(par);
            //记录操作日志
            WriteLog(2);
            // On success this is still the CheckBilling result, with data true and an empty
            // message.
            return objRes;
        }
        #endregion

        #region 月结
        /// <summary>
        /// 月结
        /// </summary>
        public ObjResult<bool> Closing(ClosingDto par)
        {
            //验证系统开账
            ObjResult<bool> objRes = CheckBilling(par);
            // Each check replaces objRes, and the first false result is returned unchanged so its
            // message reaches the caller. The checks after it do not run.
            if (!objRes.data)
            {
                return objRes;
            }
            //验证当期凭证是否已记账
            objRes = CheckVoucherBookkeeping(par);
            if (!objRes.data)
            {
                return objRes;
            }
            //验证当期固定资产是否已月结
            objRes = CheckAsset();
            // CheckAsset and CheckVerifyCurrentPeriodAssetVoucher read Sid and the period from
            // LoginUserInfo and the cache, not from par, so they follow the logged-in user's
            // current period.
            if (!objRes.data)
            {
                return objRes;
            }
            //验证当期工资、固定资产生成的凭证是否已审核
            objRes = CheckVerifyCurrentPeriodAssetVoucher();
            if (!objRes.data)
            {
                return objRes;
            }
            //验证当期损益类科目是否已结转
            objRes = CheckProfitAndLossCarriedForward(par);
            // A remaining profit-and-loss balance is handled only when CheckAutoClosing is set: a
            // carry-forward voucher is generated, and its result decides the close. Otherwise the
            // false result and its 当期存在损益类科目有余额 message fall through to the return.
            if (par.CheckAutoClosing && !objRes.data)
            {
                var profitAndLoss = ObjectMapper.Mapping<ProfitAndLossCarriedForwardDto>(par);
                // The carry-forward voucher is dated at MaxBillDate, the inclusive end of the
                // closing range, so it falls inside the period being closed.
                profitAndLoss.BillDate = profitAndLoss.MaxBillDate;
                profitAndLoss.Type = BillVoucherType.结转损益;
                profitAndLoss.Comment = "结转本期损益";
                profitAndLoss.PostImmediately = true;
                // The service is resolved from the IoC container, and its result becomes objRes,
                // so a failed generation blocks the close.
                objRes = IocManager.Resolve<IProfitAndLossCarriedForwardService>().GenerateVoucher(profitAndLoss);
            }
            //验证成功进行月结
            if (objRes.data)
            {
                //设置物理期IsCurrent字段为1的记录值
                MonthlySettlement(par);
                //记录操作日志
                WriteLog(1);
            }
            
            // The result is either the last check or the generated voucher's result. When it is
            // true, the period flags were moved and the log step ran before returning.
            return objRes;
        }
        #endregion

        #region 验证系统开账

        /// <summary>
        /// 验证系统开账
        /// </summary>
        private ObjResult<bool> CheckBilling(ClosingDto par)
        {
            // Opening state is looked up for par.Sid, and the message is filled only when the
            // system is not open.
            bool isOpen = PeriodService.IsAccountOpening(par.Sid);
            return new ObjResult<bool>(isOpen) { message = isOpen ? string.Empty : "系统未开账" };
        }
        #endregion

        #region 验证当期业务单据是否已生成凭证

        /// <summary>
        /// 验证当期业务单据是否已生成凭证
        /// </summary>
        private ObjResult<bool> CheckGenerateVoucher(ClosingDto par)
        {
            // The flag is fixed at true without any query, so this method returns success with an
            // empty message.
            bool isGenVoucher = true;
            return new ObjResult<bool>(isGenVoucher) { message = isGenVoucher ? string.Empty : "存在业务单据未生成会计凭证" };
        }
        #endregion

        #region 验证当期凭证是否已记账

        /// <summary>
        /// 验证当期凭证是否已记账
        /// </summary>
        private ObjResult<bool> CheckVoucherBookkeeping(ClosingDto par)
        {
            var exp = new Expressionable<Ac_Bill_Voucher_Index_Db>();
            // Both date bounds are inclusive, and any voucher in the range with BillState 0 makes
            // the check fail.
            exp.And(p => p.Sid == par.Sid && p.BillDate >= par.MinBillDate && p.BillDate <= par.MaxBillDate && p.BillState == 0);
            // Any() is negated, so a period with no vouchers at all counts as fully posted.
            bool isBookkeeping = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Any(exp.ToExpression()) == false;
            return new ObjResult<bool>(isBookkeeping) { message = isBookkeeping ? string.Empty : "当期存在凭证未记账" };
        }
        #endregion

        #region 验证当期固定资产是否已月结

        /// <summary>
        /// 验证当期固定资产是否已月结: cards in use with a depreciation method need this period's
        /// depreciation run (Ac_Bill_Asset_Provision_Depreciation) before the close.
        /// </summary>
        private ObjResult<bool> CheckAsset()
        {
            int sid = LoginUserInfo.Sid;
            var period = CachePeriod.GetData(sid);
            var noDepreciation = new[] { Model.Enum.Asset.DepreciationType.None, Model.Enum.Asset.DepreciationType.NoDepreciation };
            var inUse = new[] { Model.Enum.Asset.AssetStateType.Initialization, Model.Enum.Asset.AssetStateType.Recorded };
            // Passes in three cases: there is no cached period, no card that is in use with a
            // depreciating method was posted before the period's FbeginData, or a depreciation row
            // exists for the period's FYear and FMonth. Example: one Recorded, depreciating card
            // posted before FbeginData and no depreciation row for this year and month gives
            // false.
            bool isClosed = period == null
                || !DbManger.Queryable<Tallenex.Model.Asset.Ac_Bas_Asset_Index_Db>().Any(p => p.Sid == sid && inUse.Contains(p.AssetState) && !noDepreciation.Contains(p.DepreciationType) && p.PostingDate < period.FbeginData)
                || DbManger.Queryable<Ac.Model.Asset.Ac_Bill_Asset_Provision_Depreciation_Db>().Any(p => p.Sid == sid && p.FYear == period.FYear && p.FMonth == period.FMonth);
            return new ObjResult<bool>(isClosed) { message = isClosed ? string.Empty : "当期固定资产未计提折旧" };
        }

        /// <summary>
        /// 验证当期固定资产生成的凭证是否已审核: the asset bills' and depreciation vouchers of the period
        /// </summary>
        private ObjResult<bool> CheckVerifyCurrentPeriodAssetVoucher()
        {
            int sid = LoginUserInfo.Sid;
            var period = CachePeriod.GetData(sid);
            var sourceTypes = new[] { (byte)BillSourceType.AssetImpairment, (byte)BillSourceType.Assets };
            // With no cached period the check passes. Otherwise it fails when any voucher of this
            // year and month with source AssetImpairment or Assets is still in Draft review state
            // and is not discarded.
            bool isVerified = period == null || !DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().Any(p => p.Sid == sid && p.FYear == period.FYear && p.FMonth == period.FMonth
                && sourceTypes.Contains(p.SourceType) && p.ReviewedState == BillReviewedState.Draft && p.BillState != BillState.Discard);
            return new ObjResult<bool>(isVerified) { message = isVerified ? string.Empty : "当期固定资产生成的凭证未审核" };
        }
        #endregion

        #region 验证当期损益类科目是否已结转

        /// <summary>
        /// 验证当期损益类科目是否已结转
        /// </summary>
        private ObjResult<bool> CheckProfitAndLossCarriedForward(ClosingDto par)
        {
            bool isCarryOver = false;
            // Sums one signed amount per voucher line for leaf accounts (SonNum = 0) of Type 6 in
            // posted (BillState 3), non-red vouchers. For Direction 0 the debit counts, or minus
            // the credit when the debit is zero; Direction 1 mirrors this. Example: a 100 debit
            // line and a 100 credit line on a Direction 0 account give 100 + (-100) = 0. The
            // result is a single total over all matching lines.
            string sql = $@" SELECT SUM(CASE 
                            WHEN c.Direction = 0 AND b.BorrowTotal <> 0 THEN b.BorrowTotal 
                            WHEN c.Direction = 0 AND b.BorrowTotal = 0 THEN -b.LoanTotal 
                            WHEN c.Direction = 1 AND b.LoanTotal <> 0 THEN b.LoanTotal 
                            WHEN c.Direction = 1 AND b.LoanTotal = 0 THEN -b.BorrowTotal 
                            ELSE 0 END 
                            ) AS total
                            FROM dbo.Ac_Bill_Voucher_Index a
                            JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                            JOIN dbo.Ac_Bas_Account c ON b.Aid = c.Id
                            WHERE a.Sid = @Sid AND a.BillDate >= @BillDataStart AND a.BillDate <= @BillDataEnd AND a.BillState = 3 AND a.RedState = 0
                            AND c.Sid = @Sid and c.Type = 6  AND c.SonNum = 0  ";
            // Dates are passed as yyyy-MM-dd strings with both bounds inclusive, and only an exact
            // zero total counts as carried forward.
            isCarryOver = DbManger.Ado.GetDecimal(sql,new { Sid=par.Sid,BillDataStart= par.MinBillDate.Format("yyyy-MM-dd"), BillDataEnd= par.MaxBillDate.Format("yyyy-MM-dd") } ) == 0;
            return new ObjResult<bool>(isCarryOver) { message = isCarryOver ? string.Empty : "当期存在损益类科目有余额" };
        }
        #endregion

        #region 月结账 月结后设置物理期IsCurrent字段为1的记录值
        /// <summary>
        /// 月结后设置物理期IsCurrent字段为1的记录值
        /// </summary>
        private void MonthlySettlement(ClosingDto par)
        {
            //设置IsCurrent字段为0的记录值
            DbManger.Updateable<Ac_Bas_Period_Db>()
                .SetColumns(p => p.IsCurrent == false)
                .SetColumns(p => p.IsMonthEnd == true)
                .Where(p => p.Sid == par.Sid && p.IsCurrent).ExecuteCommand();
            //如果为12月，则下期为下一年的第一期,否则为下一期
            short fyear = par.FMonth == 12 ? (short)(par.FYear + 1) :par.FYear;
            byte fMonth = par.FMonth == 12 ? (byte)1 : (byte)(par.FMonth + 1);
            // The first update already cleared IsCurrent and set IsMonthEnd on the old current
            // row, so the order matters: reversed, it would clear the flag just set here. A row
            // count of 0 means no row exists for the next year and month, and CreateNextPeriod
            // then acts only for a December close.
            if (DbManger.Updateable<Ac_Bas_Period_Db>().SetColumns(p => p.IsCurrent == true).Where(p => p.Sid == par.Sid && p.FYear == fyear && p.FMonth == fMonth).ExecuteCommand() == 0)
            {
                //最大账期月结，创建下一个账期
                CreateNextPeriod(par,fyear);
            }
            //清除缓存
            CacheManager.InvalidPeriod(par.Sid);
        }
        #endregion

        #region 月结账 反结账后设置物理期IsCurrent字段为1的记录值

        /// <summary>
        /// 月结账 反结账后设置物理期IsCurrent字段为1的记录值
        /// </summary>
        private void MonthlyFSettlement(ClosingDto par)
        {
            // This local shadows the field of the same name and holds the caller's current period.
            // Its year and month select the row whose IsCurrent is cleared.
            Ac_Bas_Period_Cache currentPeriod = CachePeriod.GetData(par.Sid);
            // SelectPeriod is read as "year,month". int.Parse throws on a non-numeric part, and
            // indexing throws when the comma is missing.
            string[] arrPeriod = par.SelectPeriod.Split(',');
            // The batch runs its statements in order. Example: with SelectPeriod "Y,5", IsMonthEnd
            // is reset on months 5 to 12 of Y and, through @NextYear = Y + 1, on every month of
            // later years.
            StringBuilder sbSql = new StringBuilder(300);
            //设置IsCurrent字段为0的记录值
            sbSql.AppendLine("UPDATE Ac_Bas_Period SET IsCurrent=0 WHERE Sid=@Sid AND FYear=@CurrentYear AND FMONTH=@CurrentMonth");
            //反结账后的账期IsCurrent设为1
            sbSql.AppendLine("UPDATE Ac_Bas_Period SET IsCurrent=1 WHERE Sid=@Sid AND FYear=@SelectYear AND FMONTH=@SelectMonth");
            //大于等于金账期的月结期新
            sbSql.AppendLine("UPDATE Ac_Bas_Period SET IsMonthEnd=0 WHERE Sid=@Sid AND ((FYear>=@SelectYear AND FMONTH>=@SelectMonth ) OR FYear>=@NextYear)");    
            // All three statements go in one command. The first clears the current flag, the
            // second marks the selected period current, and the third reopens month-end flags from
            // the selected period onward. Each of these statements filters on Sid.
            DbManger.Ado.ExecuteCommand(sbSql.ToString(),
                new SugarParameter("@Sid", par.Sid),
                new SugarParameter("@CurrentYear", currentPeriod.FYear),
                new SugarParameter("@CurrentMonth", currentPeriod.FMonth),
                new SugarParameter("@SelectYear", int.Parse(arrPeriod[0])),
                new SugarParameter("@SelectMonth", int.Parse(arrPeriod[1])),
                new SugarParameter("@NextYear", int.Parse(arrPeriod[0]) + 1));
            //清除缓存
            CacheManager.InvalidPeriod(par.Sid);
        }
        #endregion

        #region 写日志
        /// <summary>
        /// Runs after the period flags change, with operationType 1 from Closing and 2 from
        /// CancelClosing. The row records the current time, the logged-in user's id and a newly
        /// generated id.
        /// </summary>
        public void WriteLog(byte operationType)
        {
            DbManger.Insertable<Ac_Log_Operation_Closing_Db>(new Ac_Log_Operation_Closing_Db()
            {
                CreateDate = DateTime.Now,
                CreatorId = LoginUserInfo.UserID,
                Id = IdTools.NextId(),
                OperationType = operationType,//操作类型：1、月结；2、反结账                    
            });
        }
        #endregion


        /// <summary>
        /// 最大账期月结，创建下一个账期
        /// </summary>
        public void CreateNextPeriod(ClosingDto par,short fyear)
        {
            if (par.FMonth != 12)
            {
                //只在12月份创建下个会计年度账期
                return;
            }
            // This existence check filters on year and Sid.
            if (DbManger.Queryable<Ac_Bas_Period_Db>().Where(x => x.Sid == par.Sid && x.FYear == fyear).Any())
            { 
                //已经存在账期记录
                return;
            }
            //不存在账期，进行生成
            var list = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == par.Sid && p.FYear == par.FYear);
            // year is par.FYear + 1, which equals fyear when called from MonthlySettlement after a
            // December close. The new rows take year as FYear, while the February end date is
            // built from fyear.
            short year= ((short)(par.FYear + 1));//新的年份
            var newPeriodList = new List<Ac_Bas_Period_Db>();
            // One new row is made per row of the closed year, keeping its FMonth and shifting
            // FbeginData by one year.
            list.ForEach(x =>
            {
                // Month 1 becomes current because MonthlySettlement already cleared IsCurrent on
                // the December row before this call.
                Ac_Bas_Period_Db periodDb = new Ac_Bas_Period_Db()
                {
                    Id = IdTools.NextId(),
                    Sid = x.Sid,
                    FYear = year,
                    FMonth = x.FMonth,
                    FbeginData = x.FbeginData.AddYears(1),
                    IsCurrent = x.FMonth == 1 ? true : false
                };
                // A February that ended on its last day ends on the last February day of the new
                // year. Example: a period ending on day 28 of a non-leap year ends on day 29 when
                // the new year is a leap year, which AddYears alone would not produce.
                if (x.FMonth== 2)
                {
                    //2月份特殊，存在29天和28天变化
                    if (x.FEndData.Day == DateTime.DaysInMonth((int)x.FYear,2))
                    { 
                        periodDb.FEndData = new DateTime((int)fyear, 2, DateTime.DaysInMonth((int)fyear, 2));
                    }
                    else
                    {
                        // A February ending before its last day keeps its day number through
                        // AddYears.
                        periodDb.FEndData = x.FEndData.AddYears(1);
                    }
                }
                else
                {
                    periodDb.FEndData = x.FEndData.AddYears(1);
                }
                newPeriodList.Add(periodDb);
            });
            // New periods are built from this Sid's rows of the closed year, with their Sid copied
            // from each row.
            DbManger.InsertableList(newPeriodList); 
        }
    }

}
