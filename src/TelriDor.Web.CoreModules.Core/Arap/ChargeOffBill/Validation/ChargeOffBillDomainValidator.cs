/*
 * Validates a charge-off bill before it is saved and before it is approved. ProcessValidation runs
 * four steps in order: a header check, checks on the outgoing and incoming settlement lines, an
 * empty end check, and a pre-save header check. The header check covers account validity and
 * bill-code uniqueness, and which uniqueness check runs depends on UserConfigSetting flags. Each
 * line's settled amount is checked against its uncompleted amount by sign, and the line's source
 * bill is checked for red reversal. The entity and DbContext are set once in the constructor and
 * shared by every step, and all queries run on DbContext.Transaction. Failures are reported
 * through BillHandleResultException.ThrowError.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BasicInformation.Domain;
using TelriDor.Web.Core.BasicInformation.Repository.Interface;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation
{
    /// <summary>
	/// 收付款单保存领域校验器
	/// </summary>
    public class ChargeOffBillDomainValidator : IChargeOffBillDomainValidator, IDomainValidator
    {
        #region 构造函数
        /// <summary>
        /// 初始化 事务连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 初始化 收付款单
        /// </summary>
        protected ChargeOffBillEntity ChargeOffBillEntity { get; set; }

        /// <summary>
        /// 初始化公共校验
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public ChargeOffBillDomainValidator(DbContext dbContext, ChargeOffBillEntity chargeOffBillEntity)
        {
            this.DbContext = dbContext;
            this.ChargeOffBillEntity = chargeOffBillEntity;
            // The common validator is built on the same dbContext, so its checks use the same
            // connection as the line-level queries below.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 处理校验
        /// <summary>
        /// 处理校验
        /// </summary>
        public void ProcessValidation()
        {
            // The order is header first, then lines, then the end check, and finally the pre-save
            // header check.
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 主表校验
        /// </summary>
        public void CheckBillIndex()
        {
            this.ValidatorUtil.CheckValidateAccount();
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // With this setting a draft skips the code check at save time, and
                // PassProcessValidation runs CheckBillCodeWithConfirm under the same setting.
                if ((ChargeOffBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    return;
                }
                // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                // !Draft. Every non-draft enters this branch, and a draft enters it only when
                // AlertBillCodeRepeat is set. A draft with the alert off falls to the else-if and
                // gets CheckBillCodeWithAuto.
                if (UserConfigSetting.AlertBillCodeRepeat && ChargeOffBillEntity.Draft || !ChargeOffBillEntity.Draft)
                {
                    // IfBillCode picks the plain uniqueness check or the confirm variant. Both
                    // receive the same type, code and id.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        this.ValidatorUtil.CheckBillCode(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && ChargeOffBillEntity.Draft)
                {
                    this.ValidatorUtil.CheckBillCodeWithAuto(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
                }
            }
        }

        /// <summary>
        /// 明细表校验
        /// </summary>
        public void CheckBillDetails()
        {
            CheckOrderOut();
            CheckOrderIn();
        }

        /// <summary>
        /// 其他校验
        /// </summary>
        public void CheckBillEnd()
        {
            //无操作
        }

        /// <summary>
        /// 保存前主表校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Passes the bill date, type, SID and IsIni to the shared check, along with the fixed
            // value -999 as it stands.
            this.ValidatorUtil.BeforeSaveIndexValidate(ChargeOffBillEntity.BillDate, ChargeOffBillEntity.BillType, ChargeOffBillEntity.SID, ChargeOffBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 审核前检测
        /// </summary>
        public void PassProcessValidation()
        {
            // Runs only when BillCodeCreateTime is "2" and repeated codes are not allowed. That is
            // the same case CheckBillIndex skips for drafts.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(ChargeOffBillEntity.BillType, ChargeOffBillEntity.BillCode, ChargeOffBillEntity.BillNumberId);
            }
        }
        #endregion

        #region 校验功能块
        /// <summary>
        /// 单据结算明细
        /// </summary>
        private void CheckOrderOut()
        {
            // Sign rules for each line, with U as UnnCompleteTotal and N as NChargeOffTotal.
            // U=100, N=150 fails the first rule. U=100, N=0 fails the second. U=-50, N=10 fails
            // the third. U=-50, N=-80 fails the fourth because 80 > 50. U=-50, N=-30 passes. A
            // line with U=0 always fails, because N>0 hits the first rule and N<=0 hits the
            // second.
            foreach (var entity in ChargeOffBillEntity.Detailsout)
            {
                if (entity.UnnCompleteTotal >= 0 && entity.NChargeOffTotal > entity.UnnCompleteTotal)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));

                }
                else if (entity.UnnCompleteTotal >= 0 && entity.NChargeOffTotal <= 0)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!",
                           entity.__RowIndex + 1,
                           String.Empty));
                }
                else if (entity.UnnCompleteTotal < 0 && entity.NChargeOffTotal >= 0)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));
                }
                else if (entity.UnnCompleteTotal < 0 && entity.NChargeOffTotal < 0 && Math.Abs(entity.NChargeOffTotal) > Math.Abs(entity.UnnCompleteTotal))
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));
                }

                // The gate tests the line's BillNumberID, but the queries below use FromBillType
                // and FromBillNumberID, which identify the source bill.
                if (entity.BillNumberID != -1)
                {
                    try
                    {
                        // Finds the header table name for the source bill type in SYS_BILLNAME.
                        const string sql = "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE";
                        dynamic info = DbContext.QueryFirstOrDefault(sql, new
                        {
                            BILLTYPE = entity.FromBillType
                        }, DbContext.Transaction);

                        // The table name is formatted into the SQL because identifiers cannot be
                        // bound as parameters. If no SYS_BILLNAME row matched, info is null, and
                        // reading Indextable on a null dynamic throws a RuntimeBinderException.
                        string execSql = string.Format("SELECT TOP 1 1 FROM {0} WHERE RedWord!=0 and billnumberid=@BILLNUMBERID", info.Indextable);
                        dynamic calcInfo = DbContext.QueryFirstOrDefault(execSql, new
                        {
                            BILLNUMBERID = entity.FromBillNumberID
                        }, DbContext.Transaction);

                        // A row with nonzero RedWord for the source bill number means that bill
                        // has been red-reversed, so this line is rejected.
                        if (calcInfo != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行单据已经被红冲，请确认后重试！", entity.__RowIndex + 1));
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from the lookups or the red-reversal error is passed on to
                        // the caller.
                        throw e;
                    }

                }
            }
        }

        /// <summary>
        /// 单据结算明细
        /// </summary>
        private void CheckOrderIn()
        {
            // Applies the same amount sign rules, red-reversal lookup and messages as
            // CheckOrderOut, to the incoming lines in Detailsin. Row numbers in the messages are
            // __RowIndex + 1.
            foreach (var entity in ChargeOffBillEntity.Detailsin)
            {
                if (entity.UnnCompleteTotal >= 0 && entity.NChargeOffTotal > entity.UnnCompleteTotal)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));

                }
                else if (entity.UnnCompleteTotal >= 0 && entity.NChargeOffTotal <= 0)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行未结算金额大于0，本次结算金额不能小于等于0!",
                           entity.__RowIndex + 1,
                           String.Empty));
                }
                else if (entity.UnnCompleteTotal < 0 && entity.NChargeOffTotal >= 0)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能大于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));
                }
                else if (entity.UnnCompleteTotal < 0 && entity.NChargeOffTotal < 0 && Math.Abs(entity.NChargeOffTotal) > Math.Abs(entity.UnnCompleteTotal))
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("单据结算明细第【{0}】行结算金额不能小于未结算金额!",
                            entity.__RowIndex + 1,
                            String.Empty));
                }

                if (entity.BillNumberID != -1)
                {
                    try
                    {
                        const string sql = "SELECT TOP 1 Indextable FROM SYS_BILLNAME WHERE BILLTYPE=@BILLTYPE";
                        dynamic info = DbContext.QueryFirstOrDefault(sql, new
                        {
                            BILLTYPE = entity.FromBillType
                        }, DbContext.Transaction);

                        // Same table-name substitution as for the outgoing lines. A bill type with
                        // no SYS_BILLNAME entry fails here for the same reason.
                        string execSql = string.Format("SELECT TOP 1 1 FROM {0} WHERE RedWord!=0 and billnumberid=@BILLNUMBERID", info.Indextable);
                        dynamic calcInfo = DbContext.QueryFirstOrDefault(execSql, new
                        {
                            BILLNUMBERID = entity.FromBillNumberID
                        }, DbContext.Transaction);

                        // A found row means the source bill has been red-reversed.
                        if (calcInfo != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行单据已经被红冲，请确认后重试！", entity.__RowIndex + 1));
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception goes on to the caller, as in CheckOrderOut.
                        throw e;
                    }

                }
            }
        }

        #endregion
    }
}
