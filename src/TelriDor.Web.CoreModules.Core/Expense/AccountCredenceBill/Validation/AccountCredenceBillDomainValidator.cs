/*
 * Validates an accounting ledger bill before it is saved, using the database context and bill
 * entity given to the constructor. The constructor also builds a CommonDomainValidator on the same
 * context, and the bill code, bill date and numbering checks are handed to it. ProcessValidation
 * runs the header checks first, then a per-row pass over the details, then the pre-save numbering
 * check. Each detail query passes DbContext.Transaction, so it reads within the caller's current
 * transaction. PassProcessValidation is a separate entry point that rechecks the bill code in the
 * one configuration where CheckBillIndex skips it for drafts.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Validation
{
    /// <summary>
    /// 会计总账单据领域验证
    /// </summary>
    public class AccountCredenceBillDomainValidator : IAccountCredenceBillDomainValidator
    {
        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 会计总账单据实体
        /// </summary>
        protected AccountCredenceBillEntity AccountCredenceBillEntity { get; set; }

        /// <summary>
        /// Shared helper for the checks common to bill types; it is created from the same DbContext
        /// as this validator.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        /// <param name="accountCredenceBillEntity">会计总账单据实体</param>
        public AccountCredenceBillDomainValidator(DbContext dbContext, AccountCredenceBillEntity accountCredenceBillEntity)
        {
            DbContext = dbContext;
            AccountCredenceBillEntity = accountCredenceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs the checks in a fixed order: header code and date, detail rows and balance, the end
        /// step, then the pre-save numbering rule.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 单据号码验证
        /// </summary>
        public void CheckBillIndex()
        {
            // The account check runs before any bill code logic, whatever the code settings are.
            ValidatorUtil.CheckValidateAccount();

            // The whole duplicate-code check is skipped when repeated bill codes are allowed.
            // Otherwise a draft skips it only when BillCodeCreateTime is "2"; for example,
            // Draft=true with "2" skips it, while Draft=false always continues.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!AccountCredenceBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2")
                {
                    //验证单据编号
                    if (UserConfigSetting.AlertBillCodeRepeat && AccountCredenceBillEntity.Draft || !AccountCredenceBillEntity.Draft)
                    {
                        // A non-draft always reaches this branch, and a draft reaches it only when
                        // AlertBillCodeRepeat is on. IfBillCode chooses the confirming variant
                        // over the plain check.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(
                                    AccountCredenceBillEntity.BillType,
                                    AccountCredenceBillEntity.BillCode,
                                    AccountCredenceBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(
                                    AccountCredenceBillEntity.BillType,
                                    AccountCredenceBillEntity.BillCode,
                                    AccountCredenceBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && AccountCredenceBillEntity.Draft)
                    {
                        // Reached only by a draft with AlertBillCodeRepeat off, which is the sole
                        // case the first branch leaves.
                        ValidatorUtil.CheckBillCodeWithAuto(
                                    AccountCredenceBillEntity.BillType,
                                    AccountCredenceBillEntity.BillCode,
                                    AccountCredenceBillEntity.BillNumberId);
                    }
                }
            }

            //验证单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(
                AccountCredenceBillEntity.SID,
                false,
                AccountCredenceBillEntity.BillDate,
                AccountCredenceBillEntity.Draft,
                AccountCredenceBillEntity.BillType);
        }

        /// <summary>
        /// 验证单据明细论
        /// </summary>
        public void CheckBillDetails()
        {
            // Debit (J) and credit (D) totals build up across the rows so the bill can be
            // balance-checked after the loop.
            decimal totalJ = 0m;
            decimal totalD = 0m;
            // The loop index i also serves as the row position for the skippable confirmation
            // below.
            for (int i = 0; i < AccountCredenceBillEntity.Details.Count; i++)
            {
                var detail = AccountCredenceBillEntity.Details[i];
                // These subject codes are rejected outright as ledger subjects before any database
                // lookup.
                if ("1241,1261,2141".Split(',').Contains(detail.CUserCode))
                {
                    BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行，【{detail.CFullName}】不是一个有效的会计总账科目！");
                }
                // Only in the S9 version must the subject be linked to the bill's branch (SID)
                // through ac_items_detail.
                if (VersionInfo.IsS9Version())
                {
                    var checkSQL = "SELECT 1 FROM ac_items_detail A INNER JOIN Ac_Items B ON A.Nid=B.Aid WHERE A.sid=@sid AND B.UserCode=@UserCode";
                    //验证科目所属分支机构是否正确
                    var flag = DbContext.QueryFirstOrDefault(checkSQL, new { sid = AccountCredenceBillEntity.SID, UserCode = detail.CUserCode }, DbContext.Transaction);
                    if (flag == null)
                    {
                        BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行，【{detail.CFullName}】不是当前分支机构对应的科目");
                    }
                    if (Config.UserConfigSetting.isuseacsystem)
                    {
                        // CheckItemsCid returns an empty string when the row's currency fits, so a
                        // non-empty message means a mismatch.
                        var message = CheckItemsCid(AccountCredenceBillEntity.SID, detail.CUserCode, detail.CID, detail.__RowIndex + 1, detail.CFullName);
                        // Without aloneusebsys a mismatch is a hard error. With it, the mismatch
                        // becomes a YES-only confirmation tagged with i, raised only when
                        // CheckIndex is below i, so rows at or below CheckIndex are not prompted
                        // again.
                        if (!Config.UserConfigSetting.aloneusebsys)
                        {
                            BillHandleResultException.ThrowError(message != string.Empty, message);
                        }
                        else
                        {
                            BillHandleResultException.ThrowConfirmWithSkip(AccountCredenceBillEntity.CheckIndex < i && message != string.Empty, message, MsgType.YESONLY, i);
                        }
                    }
                }
                // The default query is the trading-partner test: a leaf (SonNum=0), not deleted,
                // with Level not 0 or 1. Only the partner codes keep it; the other branches
                // replace sql.
                SqlDbParameters param = new SqlDbParameters();
                var sql = "SELECT TOP 1 1 FROM bas_BType WHERE SonNum=0 AND Deleted=0 AND Level NOT IN (0,1) AND bID=@bid";
                if ("1151,987,2121,2131,2122".Split(',').Contains(detail.CUserCode))//往来单位明细核算
                {
                    // Unless BtypeAll is set, the partner's TypeID prefix must match the subject.
                    // IsEndModRate here always returns false, so only BtypeAll decides.
                    if (!TelriDor.Web.Config.UserConfigSetting.BtypeAll && !IsEndModRate(AccountCredenceBillEntity.BillNumberId))
                    {
                        // For example, codes 987 and 2131 require TypeID starting '00001', while
                        // 1151, 2121 and 2122 require '00002'.
                        if (detail.CUserCode == "987" || detail.CUserCode == "2131")//应收款
                        {
                            sql += " AND TypeID LIKE '00001%'";
                        }
                        else//应付款，预收款，预付款
                        {
                            sql += " AND TypeID LIKE '00002%'";
                        }
                    }
                    param.Add("@bid", detail.BID);
                }
                else if ("1132".Split(',').Contains(detail.CUserCode))
                {
                    // In this mode the detail SID must be a branch other than the bill's own, and
                    // its TypeId must belong to a non-deleted branch sharing the bill branch's
                    // VerifyID.
                    if (TelriDor.Web.Config.UserConfigSetting.innerstypesaleralation == 1)
                    {
                        sql = " SELECT TOP 1 1 FROM bas_Stype WHERE TypeId IN (SELECT typeid FROM bas_stype WHERE deleted=0 AND VerifyID =(SELECT VerifyID FROM bas_stype WHERE sid=@sid)) AND sId<>@sid  AND sid=@sid1 ";
                        param.Add("@sid", AccountCredenceBillEntity.SID);
                        param.Add("@sid1", detail.SID);
                    }
                    else
                    {
                        sql = "SELECT TOP 1 1 FROM Bas_SType WHERE SonNum=0 AND Deleted=0 AND SID=@sid";
                        param.Add("@sid", detail.SID);
                    }

                }
                else
                {
                    // Every other code must name a leaf, non-deleted row in Ac_items.
                    sql = "SELECT TOP 1 1 FROM Ac_items WHERE Sonnum=0 AND Deleted=0 AND UserCode=@usercode";
                    param.Add("@usercode", detail.CUserCode);
                }
                // A null result means the row failed the check chosen above.
                var existence = DbContext.QueryFirstOrDefault(sql, param, DbContext.Transaction);

                //验证往来单位是否填写正确
                var result = existence == null && "1151,987,2121,2131,2122".Split(',').Contains(detail.CUserCode);
                // The specific partner and branch messages are raised before the generic subject
                // error that follows, which covers the same null result.
                if (result)
                {
                    BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行,【{detail.CFullName}】不是一个有效的往来单位明细" + (TelriDor.Web.Config.UserConfigSetting.innerstypesaleralation == 1 ? ",或者不是当前分支机构记账范围内的分支机构" : "") + "!");
                }
                //分支机构来往明细不能为内部交易往来明细。
                if (existence == null && "1132".Split(',').Contains(detail.CUserCode))//内部交易往来
                {
                    BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行,【{detail.CFullName}】不是一个有效的分支机构明细！");
                }

                //验证会计明细是否填写正确
                BillHandleResultException.ThrowError(existence == null, $"单据第{detail.__RowIndex + 1}行，【{detail.CFullName}】不是一个有效的会计明细科目！");
                // Blocks code 1132 on the bill's own branch. The innerstypesaleralation query
                // already excludes that branch, so this mainly matters in the other mode.
                if (detail.CUserCode == "1132" && detail.SID == AccountCredenceBillEntity.SID)
                {
                    BillHandleResultException.ThrowError("不能调整本单据所属分支机构的内部应收！");
                }

                //验证明细币种
                BillHandleResultException.ThrowError(detail.CUserCode == "1132" && detail.CID != 1, $"单据第{detail.__RowIndex + 1}行，业务项目为内部应收时币种只能选择本位币！");

                // A row must carry exactly one positive side: both sides zero or negative fails
                // here, both positive fails next, and a negative amount on either side fails
                // last.
                BillHandleResultException.ThrowError(detail.J_Total <= 0 && detail.D_Total <= 0, $"单据第{detail.__RowIndex + 1}行，借贷方金额不能为零或负数！");
                BillHandleResultException.ThrowError(detail.J_Total > 0 && detail.D_Total > 0, $"单据第{detail.__RowIndex + 1}行，借贷方只能有一方金额大于零，另一方必须等于零！");
                BillHandleResultException.ThrowError(detail.J_Total < 0 || detail.D_Total < 0, $"单据第{detail.__RowIndex + 1}行，借贷方金额不能为负数！");
                // For example, rows (J=100, D=0) and (J=0, D=100) give totals of 100 and 100 and
                // pass the final check. A single row (J=100) leaves totalD at 0 and fails it, and
                // so does an empty Details list.
                totalJ += detail.J_Total;
                totalD += detail.D_Total;
            }
            //判断投单合计不平
            BillHandleResultException.ThrowError(totalJ != totalD || totalJ <= 0 || totalD <= 0, "单据合计中，本位币借方金额合计不等于本位币贷方金额合计 或 本位币借贷方有一方金额合计小于等于零，请确认后重试！");
        }

        public void CheckBillEnd()
        {
        }

        /// <summary>
        /// 保存前号码唯一性规则验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Delegates the pre-save number uniqueness rule, keyed by bill date, type and branch.
            ValidatorUtil.BeforeSaveIndexValidate(
                AccountCredenceBillEntity.BillDate,
                AccountCredenceBillEntity.BillType,
                AccountCredenceBillEntity.SID,
                false);
        }
        /// <summary>
        /// Covers the case CheckBillIndex skips: a draft with BillCodeCreateTime "2" and repeats
        /// disallowed gets the confirming duplicate check here.
        /// </summary>
        public void PassProcessValidation()
        {
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(
                        AccountCredenceBillEntity.BillType,
                        AccountCredenceBillEntity.BillCode,
                        AccountCredenceBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Finds the subject's typeid through its branch detail row. If the subject is missing, or
        /// its typeid is null or empty, the check returns an empty string and passes. Otherwise the
        /// row's currency must match a branch account setting.
        /// </summary>
        private string CheckItemsCid(int sid, string usercode, int itemCid, int row, string itemName)
        {
            string sql0 = @"select typeid from ac_items where aid=(SELECT B.aid FROM Ac_Items_detail A INNER JOIN Ac_Items B ON A.aid=B.Aid WHERE B.usercode=@usercode AND A.sid=@sid)";
            var typeIDObj = DbContext.QueryFirstOrDefault(sql0, new { sid = sid, usercode = usercode }, DbContext.Transaction);
            if (typeIDObj == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(typeIDObj.typeid))
            {
                // SQL AND binds tighter than OR, so a setting matches when its Cid equals the
                // row's currency (Cid not 0 or -1), when Cid is 0, or when Cid is -1 and the row's
                // currency is 1. For example, Cid=-1 with itemCid=2 finds no row and yields the
                // message.
                string sql = @"SELECT 1 FROM Ac_Account_SType a JOIN bas_Stype b ON a.sid=b.VerifyID  WHERE b.sid=@sid
                        AND (a.cid NOT IN (0,-1) AND a.Cid=@cid OR a.Cid=0 OR a.Cid=-1 AND @cid=1)AND a.afid=(select afid from ac_account where typeid=@typeid)";
                var obj = DbContext.QueryFirstOrDefault(sql, new
                {
                    sid = sid,
                    cid = itemCid,
                    typeid = typeIDObj.typeid
                }, DbContext.Transaction);
                if (obj == null)
                {
                    return $"单据第{row}行，【{itemName}】项目当前分支机构下对应的核算币种与填写币种不一致";
                }
            }
            return string.Empty;
        }

        private bool IsEndModRate(long billnumberid)
        {
            return false;
        }
    }
}
