/*
 * Checks a bill's entry date before its header is saved, and throws a BillHandleResultException
 * when a rule fails. Initialize must run first, since every query uses the stored context and its
 * current transaction. CheckBillDate may return early if the stored header date is unchanged.
 * Otherwise it reads the current period's start date, asks IsExistsAudit whether the header is
 * audited, and applies three date rules through ThrowError.
 */
using System;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.PassVch
{
    /// <summary>
    /// 暂存单号保存前置交易验证，若需自定义请于该类下追加方法，并在IBillIndexSaveValidation接口实例的CheckBillDate方法体中添加处理方法
    /// </summary>
    public class BillIndexSaveValidation : IBillIndexSaveValidation
    {
        private IBillPassVchConfiguration Configuration { get; set; }
        private IDbContext dbContext { get; set; }

        public void Initialize(IDbContext dbContext)
        {
            // Later queries use this context and its Transaction.
            this.dbContext = dbContext;
        }

        public void CheckBillDate(BillIndexSaveValidationEntity entity)
        {
            string sql = string.Empty;
            #region 若录单日期与表头中存储的录单日期一致则不再验证
            // Only when IsAllModify is set is the stored header date read, so an unchanged date
            // can skip all rules.
            if (entity.IsAllModify)
            {
                //select + 录单日期字段 + from + 表头表名称 + where + 表头关键参数
                sql = string.Format(@"select billdate from {0} where billnumberid=@billnumberid and billtype=@billtype;",
                  BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType()));
               var ed= dbContext.QueryFirstOrDefault<dynamic>(sql, new { billnumberid = entity.BillNumberID, billtype = entity.BillType }, dbContext.Transaction);
                if ((DateTime)ed.billdate == Convert.ToDateTime(entity.BillDate))
                {
                    return;
                }
            }
            #endregion
            //select + 本期开始日期字段 + from + 存储本期结转信息表 + where + 年月关键参数
            sql = @"select startdate from Sys_MonthProc where sid=@sid and monthno='本期'";
            var enddate = dbContext.QueryFirstOrDefault<dynamic>(sql, new { sid = entity.SID }, dbContext.Transaction);
            // If no current-period row exists, the start date becomes DateTime.MinValue. Then the
            // earlier-than-start rule cannot fire, and an opening bill with any later date is
            // rejected unless audited.
            var getstartDate = enddate != null ? enddate.startdate : DateTime.MinValue;
            // An audited header bypasses all three rules. Example: a bill dated five days after
            // the period start passes as an ordinary bill but fails when IsIni is true.
            bool RES = IsExistsAudit(entity);
            //单据录单日期小于本期开始日期 且 不为期初单据，且未审核单据
            ThrowError((Convert.ToDateTime(entity.BillDate) < getstartDate && !entity.IsIni && !RES), "录单日期小于本期开始日期，不能保存！");
            //录单日期大于本期开始日期且未审核的，为期初单据，不能保存
            ThrowError((Convert.ToDateTime(entity.BillDate) > getstartDate && entity.IsIni && !RES), "期初单据录单日期大于本期开始日期，不能保存！");
            //记账凭证走账套时间
            ThrowError((UserConfigSetting.PassOneDay && Convert.ToDateTime(entity.BillDate) != System.DateTime.Now.Date && !entity.IsIni && !RES), "录单日期必须与当前日期一致，请确认后重试！");
        }

        /// <summary>
        /// 检查当前表头是否审核过
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool IsExistsAudit(BillIndexSaveValidationEntity entity)
        {
            // The table name comes from the bill-type lookup, and a row is returned only when
            // IFAUDIT=1.
            string sql = @"SELECT TOP 1 1  FROM  " + BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())
                      + " WHERE BillNumberId = @billnumberid AND BillType = @billtype AND IFAUDIT=1";
            var ed = dbContext.QueryFirstOrDefault<dynamic>(sql, new { billnumberid = entity.BillNumberID, billtype = entity.BillType, entity.SID}, dbContext.Transaction);
            return ed != null;
        }

        /// <summary>
        /// 当条件满足时抛出提示
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="message">提示信息</param>
        private void ThrowError(bool condition, string message)
        {
            // A false condition returns quietly, so CheckBillDate's rules run in order and stop at
            // the first failure.
            if (condition)
            {
                ThrowError(message);
            }
        }

        /// <summary>
        /// 直接抛出提示
        /// </summary>
        /// <param name="message">提示信息</param>
        private void ThrowError(string message)
        {
            // The message travels inside the exception with an Error state, so callers see the
            // failure through catch.
            throw new BillHandleResultException(new BillHandleResult()
            {
                Message = message,
                State = BillHandleState.Error,
                Type = MsgType.WithError,
            });
        }

        ~BillIndexSaveValidation()
        {
            Configuration = null;
            dbContext = null;
        }
    }
}
