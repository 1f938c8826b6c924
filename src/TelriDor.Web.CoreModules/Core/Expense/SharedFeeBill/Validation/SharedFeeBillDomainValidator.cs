/*
 * Validates a fee-sharing bill against user configuration settings and the database before it is
 * saved or approved. ProcessValidation runs header checks first: account permission, bill-code
 * uniqueness depending on draft state and code-generation settings, and the independent closing
 * date. It then runs the detail checks and a shared pre-save check. PassProcessValidation adds the
 * bill-code check that is deferred to approval. The detail checks query index tables so that every
 * upper-body fee bill and lower-body source bill still exists and is not red-reversed, and so that
 * no fee line shares more than its unshared balance. For inbound sharing they also check that the
 * costing settings allow it, and each failure goes through BillHandleResultException.ThrowError
 * with a 1-based row number.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Validation
{
    /// <summary>
    /// One instance checks one bill: the entity, context and helper are set in the constructor and
    /// read by every check.
    /// </summary>
    public class SharedFeeBillDomainValidator : ISharedFeeBillDomainValidator
    {
        #region 属性
        /// <summary>
        /// Its Transaction is passed to every query here, so all lookups run inside the caller's
        /// current transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Bill under validation; the messages treat Details as the upper-body fee bills and
        /// SourceDetails as the lower-body bills the fees are shared onto.
        /// </summary>
        protected SharedFeeBillEntity SharedFeeBillEntity { get; set; }

        /// <summary>
        /// Helper built over the same context; account, bill-code, closing-date and pre-save rules
        /// are delegated to it.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        #endregion

        #region 构造
        public SharedFeeBillDomainValidator(IDbContext dbContext, SharedFeeBillEntity sharedFeeBillEntity)
        {
            this.IDbContext = dbContext;
            this.SharedFeeBillEntity = sharedFeeBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 验证过程的方法

        /// <summary>
        /// 保存、审核/弃审 业务流程均要使用，包括单据校验和业务校验
        /// 验证过程的方法
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            // Header checks run before detail checks; the detail step is always given false as its
            // second argument, whatever the caller passed.
            CheckBillDetails(IsCruxDataModify, false);
            // CheckBillEnd has an empty body, so this call currently does nothing.
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查操作员的账套权限
            ValidatorUtil.CheckValidateAccount();
            // When repeated bill codes are allowed, every code check is skipped and only the
            // account and date checks apply.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // Skips the code check for a draft when BillCodeCreateTime is "2" (code generated
                // at approval); PassProcessValidation performs that check instead.
                if (!SharedFeeBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    //保存
                    if (UserConfigSetting.AlertBillCodeRepeat && SharedFeeBillEntity.Draft || !SharedFeeBillEntity.Draft)
                    {
                        // Reached for every non-draft bill, and for a draft only when
                        // AlertBillCodeRepeat is on, because && binds tighter than || in the
                        // condition above; IfBillCode then chooses between the plain and the
                        // confirming check.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(SharedFeeBillEntity.BillType, SharedFeeBillEntity.BillCode, SharedFeeBillEntity.BillNumberID);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(SharedFeeBillEntity.BillType, SharedFeeBillEntity.BillCode, SharedFeeBillEntity.BillNumberID);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && SharedFeeBillEntity.Draft)
                    {
                        // 不允许重复单据编号：可保存时弹出确认框，并在确认之后自动生成单据编号
                        ValidatorUtil.CheckBillCodeWithAuto(SharedFeeBillEntity.BillType, SharedFeeBillEntity.BillCode, SharedFeeBillEntity.BillNumberID);
                    }
                }
            }

            // 检查帐套是否独立结账，如果是则检查是否早于独立年月结账日期 
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SharedFeeBillEntity.SID, false, SharedFeeBillEntity.BillDate, SharedFeeBillEntity.Draft, SharedFeeBillEntity.BillType);
        }

        /// <summary>
        /// Order matters: existence and red-reversal are checked before amounts, and the costing
        /// rule applies only to the inbound bill type.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //校验下表体费用分摊明细是否有效
            CheckBillDetailIsExistOrRedWord();

            CheckSharePrice();

            //成本算法先进先出或手工指定不支持入库费用分摊
            if (SharedFeeBillEntity.BillType == BillType.BUYSHAREFEEBILL_VCHTYPE)
                CheckCostingMethod();
        }

        /// <summary>
        /// Empty, so ProcessValidation's call with true, true has no effect.
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }


        /// <summary>
        /// Price=0和负销售检查
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Only the date, type and SID come from the entity; the last two arguments are fixed
            // for this bill.
            ValidatorUtil.BeforeSaveIndexValidate(SharedFeeBillEntity.BillDate, SharedFeeBillEntity.BillType, SharedFeeBillEntity.SID, false, -999);
        }
        #endregion

        /// <summary>
        /// 审核环境下必须且验证的东西
        /// </summary>
        public void PassProcessValidation()
        {
            // Counterpart of the draft skip in CheckBillIndex: when codes are generated at
            // approval and may not repeat, the check happens here.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                //审核时生成 并且不允许重复单据编号
                ValidatorUtil.CheckBillCodeWithConfirm(SharedFeeBillEntity.BillType, SharedFeeBillEntity.BillCode, SharedFeeBillEntity.BillNumberID);
            }
        }

        #region 辅助处理方法

        /// <summary>
        /// Runs the same two checks on both bodies: every line must have an index row matching its
        /// bill number and type, and no matched row may be a posted, red-reversed bill.
        /// </summary>
        private void CheckBillDetailIsExistOrRedWord()
        {
            // Used only to fill the {1} placeholder in the error messages.
            string billTypeName = SharedFeeBillEntity.BillType == BillType.BUYSHAREFEEBILL_VCHTYPE ? "入库" : "出库";
            //分摊表身单据必须已存在
            if (SharedFeeBillEntity.Details != null && SharedFeeBillEntity.Details.Any())
            {
                // Upper-body fee bills may sit in either the fund or the fee index, hence the
                // union all. The ID and type filters are independent, so a row can match one
                // line's ID and another line's type; the LINQ join below pairs them per line.
                var indexsql = @"SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_FundIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))
                                  union all
                                  SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_FeeIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))";
                // IDs and types travel as comma-joined strings split by dbo.f_split; e.g. lines
                // (101, type 7) and (102, type 7) send "101,102" and "7,7".
                var rs = IDbContext.Query(indexsql, new
                {
                    BillNumberIds = string.Join(",", SharedFeeBillEntity.Details.Select(a => a.FromBillNumberID)),
                    BillTypes = string.Join(",", SharedFeeBillEntity.Details.Select(a => (int)a.FromBillType))
                }, IDbContext.Transaction);
                // Deferred cross join filtered on both keys, re-evaluated on each use below; a
                // line referencing a bill twice yields two rows.
                var query =
                                from d in SharedFeeBillEntity.Details
                                from r in rs
                                where d.FromBillNumberID == (long)r.BillNumberId && (int)d.FromBillType == r.BillType
                                select new
                                {
                                    d.FromBillNumberID,
                                    d.FromBillType,
                                    r.BillNumberId,
                                    r.BillType,
                                    r.RedWord,
                                    r.Draft,
                                    d.__RowIndex
                                };
                // True when at least one line has no matching index row.
                bool isPass = !SharedFeeBillEntity.Details.All(a => query.Any(b => b.BillNumberId == a.FromBillNumberID && b.BillType == (int)a.FromBillType));

                var msgTemplateCodeBill = "上表体单据第{0}行单据不存在，本{1}费用分摊单不允许保存,请重新调单！";
                // First unmatched line, used only for its row number; __RowIndex is 0-based, so
                // index 2 is reported as row 3, and a null line leaves the number blank.
                var bill = SharedFeeBillEntity.Details.FirstOrDefault(a => !query.Select(b => new { BillNumberId = (long)b.BillNumberId, BillType = (int)b.BillType }).ToList().Contains(
                    new { BillNumberId = a.FromBillNumberID, BillType = (int)a.FromBillType }
                ));
                // The message is formatted before ThrowError is called, even when the flag is
                // false.
                BillHandleResultException.ThrowError(isPass, string.Format(msgTemplateCodeBill, bill?.__RowIndex + 1, billTypeName));

                // Drafts are excluded: only a posted bill with nonzero RedWord counts as
                // red-reversed.
                var isPass2 = query.Any(a => a.Draft == false && a.RedWord != 0);
                var msgTemplateRedWord = "上表体单据第{0}行已被红冲，本{1}费用分摊单不允许保存,请重新调单！";
                var billRedWord = query.FirstOrDefault(a => a.Draft == false && a.RedWord != 0);
                BillHandleResultException.ThrowError(isPass2, string.Format(msgTemplateRedWord, billRedWord?.__RowIndex + 1, billTypeName));
            }

            //待分摊单据必须已存在
            if (SharedFeeBillEntity.SourceDetails != null && SharedFeeBillEntity.SourceDetails.Any())
            {
                string indexsql = String.Empty;
                // Lower-body tables depend on the bill type: buy and stock indexes for inbound
                // sharing, sale and retail indexes otherwise.
                if (SharedFeeBillEntity.BillType == BillType.BUYSHAREFEEBILL_VCHTYPE)
                {
                    indexsql = @"SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_BuyIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))
                                  union all
                                  SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_StockIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))";
                }
                else
                {
                    indexsql = @"SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_SaleIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))
                                  union all
                                  SELECT BillNumberId,BillType,RedWord,Draft from dbo.Bill_RetailIndex where BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,','))";
                }

                // Same parameter format as the upper-body query, built from SourceDetails.
                var rs = IDbContext.Query(indexsql, new
                {
                    BillNumberIds = string.Join(",", SharedFeeBillEntity.SourceDetails.Select(a => a.FromBillNumberID)),
                    BillTypes = string.Join(",", SharedFeeBillEntity.SourceDetails.Select(a => (int)a.FromBillType))
                }, IDbContext.Transaction);
                var query =
                                from d in SharedFeeBillEntity.SourceDetails
                                from r in rs
                                where d.FromBillNumberID == (long)r.BillNumberId && (int)d.FromBillType == r.BillType
                                select new
                                {
                                    d.FromBillNumberID,
                                    d.FromBillType,
                                    r.BillNumberId,
                                    r.BillType,
                                    r.RedWord,
                                    r.Draft,
                                    d.__RowIndex
                                };
                // Same existence and red-reversal logic as for the upper body, with messages
                // naming the lower body.
                bool isPass = !SharedFeeBillEntity.SourceDetails.All(a => query.Any(b => b.BillNumberId == a.FromBillNumberID && b.BillType == (int)a.FromBillType));

                var msgTemplateCodeBill = "下表体单据第{0}行单据不存在，本{1}费用分摊单不允许保存,请重新调单！";
                var bill = SharedFeeBillEntity.SourceDetails.FirstOrDefault(a => !query.Select(b => new { BillNumberId = (long)b.BillNumberId, BillType = (int)b.BillType }).ToList().Contains(
                    new { BillNumberId = a.FromBillNumberID, BillType = (int)a.FromBillType }
                ));
                BillHandleResultException.ThrowError(isPass, string.Format(msgTemplateCodeBill, bill?.__RowIndex + 1, billTypeName));

                var isPass2 = query.Any(a => a.Draft == false && a.RedWord != 0);
                var msgTemplateRedWord = "下表体单据第{0}行已被红冲，本{1}费用分摊单不允许保存,请重新调单！";
                var billRedWord = query.FirstOrDefault(a => a.Draft == false && a.RedWord != 0);
                BillHandleResultException.ThrowError(isPass2, string.Format(msgTemplateRedWord, billRedWord?.__RowIndex + 1, billTypeName));
            }
        }


        /// <summary>
        /// Compares each fee line's shared amount with the unshared balance still left on its
        /// source money-bill line.
        /// </summary>
        private void CheckSharePrice()
        {
            //费用单单据再次费用本次分摊本币金额必须小于等于费用单单据的未分摊本币金额
            string check = @"SELECT BillNumberId,BillType,ID,Total-ShareFee Balance FROM dbo.Bill_MoneyBill WHERE BillNumberId in (select * from dbo.f_split(@BillNumberIds,',')) AND BillType in (select a from dbo.f_split(@BillTypes,',')) and Draft=0 and RedWord =0";
           // Only posted, non-red-reversed money-bill lines are read; Balance is Total minus
           // ShareFee already shared.
           var rs = IDbContext.Query(check, new
            {
                BillNumberIds = string.Join(",", SharedFeeBillEntity.Details.Select(a => a.FromBillNumberID)),
                BillTypes = string.Join(",", SharedFeeBillEntity.Details.Select(a => (int)a.FromBillType))
            }, IDbContext.Transaction);
            // Also matches on line ID (FromBillID), so a detail whose money-bill line is not
            // returned is not compared at all; empty Details give an empty query and no error.
            var query =
                     from d in SharedFeeBillEntity.Details
                     from r in rs
                     where d.FromBillNumberID == r.BillNumberId && (int)d.FromBillType == r.BillType && d.FromBillID == r.ID
                     select new
                     {
                         d.FromBillNumberID,
                         d.FromBillType,
                         d.Total,
                         r.Balance,
                         d.__RowIndex
                     };
            // Magnitudes are compared so that negative amounts work: Total -120 against Balance
            // -100 gives 120 > 100 and fails, while 80 against 100 passes.
            bool isPass = query.Any(a => Math.Abs(a.Total) > Math.Abs(a.Balance));
            var msgTemplateCodeBill = "费用单据第{0}行“本次分摊本币金额”必须小于等于“未分摊本币金额”";
            var bill = query.FirstOrDefault(a => Math.Abs(a.Total) > Math.Abs(a.Balance));
            BillHandleResultException.ThrowError(isPass, string.Format(msgTemplateCodeBill, bill?.__RowIndex + 1));
        }

        private void CheckCostingMethod()
        {
            // Costing values 1 and 3 are rejected outright, with the message naming those costing
            // methods.
            BillHandleResultException.ThrowError(
                UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3, "成本算法先进先出或手工指定不支持入库费用分摊!");

            // Under Costing 4 each product is checked instead: sharing fails if any product on a
            // source line has a nonzero CostingMethod.
            if (UserConfigSetting.Costing == 4)
            {
                if (SharedFeeBillEntity.SourceDetails.Count > 0)
                {
                    string buy = string.Empty;
                    string pack = string.Empty;
                    string sale = string.Empty;
                    SqlDbParameters parameters = new SqlDbParameters();
                    // i numbers the parameters; richtext is empty for the first clause and " or "
                    // afterwards.
                    int i = 0;
                    string richtext = "";
                    // Builds one parenthesised condition per source line joined by " or "; each
                    // line gets three separate parameter sets with suffixes 2 and 3 because the
                    // same condition is repeated in three UNION branches. For two lines the buy
                    // clause is "(...@billId_0...) or (...@billId_1...)".
                    foreach (SharedSourceBillDetailEntity item in SharedFeeBillEntity.SourceDetails)
                    {
                        buy += richtext + $" (ID=@billId_{i} and BillType=@billType_{i} and BillNumberId=@billNumberId_{i}) ";
                        pack += richtext + $" (ID=@billId2{i} and BillType=@billType2{i} and BillNumberId=@billNumberId2{i}) ";
                        sale += richtext + $" (ID=@billId3{i} and BillType=@billType3{i} and BillNumberId=@billNumberId3{i}) ";
                        // Nine parameters are added per source line, so three lines send 27.
                        parameters.Add("@billId_" + i, item.FromBillID);
                        parameters.Add("@billType_" + i, (int)item.FromBillType);
                        parameters.Add("@billNumberId_" + i, item.FromBillNumberID);
                        parameters.Add("@billId2" + i, item.FromBillID);
                        parameters.Add("@billType2" + i, (int)item.FromBillType);
                        parameters.Add("@billNumberId2" + i, item.FromBillNumberID);
                        parameters.Add("@billId3" + i, item.FromBillID);
                        parameters.Add("@billType3" + i, (int)item.FromBillType);
                        parameters.Add("@billNumberId3" + i, item.FromBillNumberID);
                        i++;
                        richtext = " or ";
                    }

                    // Looks through buy, packet and sale bill lines together and returns at most
                    // one offending product.
                    string sql = string.Format(@"SELECT TOP 1 a.ID,a.BillType,a.BillNumberId,p.UserCode,p.FullName from (
                              SELECT PID, ID, BillType, BillNumberId from Bill_BuyBill where {0}
                              UNION all
                              SELECT PID, ID, BillType, BillNumberId from Bill_PacketBill where {1}
                              UNION all
                              SELECT PID, ID, BillType, BillNumberId from Bill_SaleBill where {2}) a
                              INNER JOIN Bas_PType p on a.PID = p.PID
                              where p.CostingMethod <> 0", buy, pack, sale);
                    // rs is null when no referenced product has a nonzero CostingMethod.
                    var  rs = IDbContext.QueryFirstOrDefault(sql, parameters, this.IDbContext.Transaction);
                    // Maps the offending row back to its source line by line ID, bill number and
                    // type to report its row number; when rs is null, row is null too.
                    var row = SharedFeeBillEntity.SourceDetails.FirstOrDefault(a => a.FromBillID == rs?.ID && a.FromBillNumberID == rs?.BillNumberId && (int)a.FromBillType == rs?.BillType);
                    // The message uses the 1-based row number and the product's UserCode and
                    // FullName.
                    BillHandleResultException.ThrowError(rs != null, string.Format("待摊单据第{0}行【{1}】{2}，成本算法不是移动加权，不能费用分摊，请确认后重试！", row?.__RowIndex + 1, rs?.UserCode, rs?.FullName));
                }
            }
        }
        #endregion
    }
}
