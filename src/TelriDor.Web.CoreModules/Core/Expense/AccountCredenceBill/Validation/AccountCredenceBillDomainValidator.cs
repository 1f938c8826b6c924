/*
 * Validates an account credence bill entity against user configuration and database lookups before
 * it is saved. ProcessValidation runs the steps in a fixed order: bill code and date checks, then
 * per-row checks of account codes, partners, branches and debit/credit amounts, then a pre-save
 * index check. The shared checks go to a CommonDomainValidator built on the same database context.
 * PassProcessValidation repeats the code uniqueness check at completion for the case that
 * CheckBillIndex skips.
 */
using JalviTec.ORM;
using Galbenia;
using Galbenia.Web;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.DbConnection;
using System.Diagnostics.CodeAnalysis;
using System;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using System.Linq;
using TelriDor.Web.Config;
using System.Linq.Expressions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Validation
{
    public class AccountCredenceBillDomainValidator:IAccountCredenceBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected AccountCredenceBillEntity AccountCredenceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Both this class and the CommonDomainValidator use the given context, so every lookup
        /// they make can see the same transaction.
        /// </summary>
        public AccountCredenceBillDomainValidator(IDbContext dbContext, AccountCredenceBillEntity accountCredenceBillEntity)
        {
            this.IDbContext = dbContext;
            this.AccountCredenceBillEntity = accountCredenceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// CheckBillIndex runs first, so an invalid account, code or date is reported before any
        /// detail row is queried.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            //检查编号
            CheckBillIndex(IsCruxDataModify);
            //检查明细
            CheckBillDetails(IsCruxDataModify, false);
            //结账检查
            CheckBillEnd(true, true);
            //保存前索引检查
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {

            // The account check runs before the configuration branches below, whatever the code
            // settings are.
            ValidatorUtil.CheckValidateAccount();
            // Code checks run only when codes must be unique and the bill is not a draft under
            // creation-time setting "2"; PassProcessValidation covers that draft case. Inside, the
            // first test reduces to "repeat alert is on, or the bill is not a draft", and the
            // else-if is its exact complement, so exactly one of the three code checks runs.
            if (!UserConfigSetting.BillCodeAllowRepeat && !(AccountCredenceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                //编号重复允许性检查，草稿单完成状态下修改编号检查
                if (!(!UserConfigSetting.AlertBillCodeRepeat || !AccountCredenceBillEntity.Draft) || !AccountCredenceBillEntity.Draft)
                {
                    // With IfBillCode off the plain duplicate check is used; with it on the
                    // confirming variant is used.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AccountCredenceBillEntity.BillType, AccountCredenceBillEntity.BillCode, AccountCredenceBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AccountCredenceBillEntity.BillType, AccountCredenceBillEntity.BillCode, AccountCredenceBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && AccountCredenceBillEntity.Draft)
                {
                    // Reached only for drafts when the repeat alert is off.
                    ValidatorUtil.CheckBillCodeWithAuto(AccountCredenceBillEntity.BillType, AccountCredenceBillEntity.BillCode, AccountCredenceBillEntity.BillNumberId);
                }
            }
            //日期范围检查
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AccountCredenceBillEntity.SID, false, AccountCredenceBillEntity.BillDate, AccountCredenceBillEntity.Draft, AccountCredenceBillEntity.BillType, 0);

        }

        public void CheckBillDetails(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            // These running totals collect the debit and credit amounts of all rows for the
            // balance check after the loop.
            decimal Hj_J = 0, Hj_D = 0;
            for (int i = 0; i < AccountCredenceBillEntity.Details.Count; i++)
            {
                var detailsInfo = AccountCredenceBillEntity.Details[i];
                //是否一级科目
                if ("1241,1261,2141".Split(',').Contains(detailsInfo.CUserCode))
                {
                    // Row numbers in messages are __RowIndex plus one, so the first row is
                    // reported as row 1. Codes in this fixed list are refused outright, before any
                    // database lookup.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行，【{1}】不是一个有效的会计总账科目！", detailsInfo.__RowIndex + 1, detailsInfo.CFullName));
                }

                // A fresh parameter set is built for each row, so parameters from one row's query
                // never reach the next row.
                SqlDbParameters p = new SqlDbParameters();
                //往来检查
                string sql = "SELECT TOP 1 1 FROM bas_BType WHERE SonNum=0 AND Deleted=0 AND Level NOT IN (0,1) AND bID=@bid";
                // For the partner codes the base query on bas_BType is kept, so the row's BID must
                // be a leaf, undeleted partner that is not on level 0 or 1.
                if("1151,987,2121,2131,2122".Split(',').Contains(detailsInfo.CUserCode))
                {
                    // The TypeID prefix filter is added only when BtypeAll is off and the bill is
                    // not automatic (BillIsAuto is 0).
                    if (!UserConfigSetting.BtypeAll && AccountCredenceBillEntity.BillIsAuto ==0 && !IsEndModRate(AccountCredenceBillEntity.BillNumberId))
                    {
                        // Codes 987 and 2131 narrow the match to TypeIDs starting with 00001; the
                        // other partner codes narrow it to 00002.
                        if (detailsInfo.CUserCode == "987" || detailsInfo.CUserCode == "2131")
                            sql += " AND TypeID LIKE '00001%'";
                        else
                            sql += " AND TypeID LIKE '00002%'";
                    }
                    p.Add("@bid", detailsInfo.BID);
                }
                else if ("1132".Split(',').Contains(detailsInfo.CUserCode))
                {
                    //分支范围检查
                    if (UserConfigSetting.innerstypesaleralation == 1)
                    {
                        // With this setting the row's branch must differ from the bill's branch
                        // and must have a TypeId among undeleted branches that share the bill
                        // branch's VerifyID.
                        sql = @" SELECT TOP 1 1 FROM bas_Stype WHERE TypeId IN (SELECT typeid FROM bas_stype WHERE deleted=0 AND VerifyID =(SELECT VerifyID FROM bas_stype WHERE sid=@sid)) AND sId<>@sid  AND sid=@sid1 ";
                        p.Add(("@sid"), AccountCredenceBillEntity.SID);
                        p.Add(("@sid1"), detailsInfo.SID);
                    }
                    else
                    {
                        // Without it the row's SID only has to be a leaf, undeleted branch.
                        sql = "SELECT TOP 1 1 FROM Bas_SType WHERE SonNum=0 AND Deleted=0 AND SID=@sid";
                        p.Add(("@sid"), detailsInfo.SID);
                    }
                }
                else
                {
                    //检查会计科目
                    sql = "SELECT TOP 1 1 FROM Ac_items WHERE Sonnum=0 AND Deleted=0 AND UserCode=@usercode";
                    // Every other code must match a leaf, undeleted entry in Ac_items.
                    p.Add(("@usercode"), detailsInfo.CUserCode);
                }
                // The query runs in the context's current transaction; no matching row gives null.
                dynamic buztype = IDbContext.QueryFirstOrDefault(sql, p, IDbContext.Transaction);
                if (buztype == null && "1151,987,2121,2131,2122".Split(',').Contains(detailsInfo.CUserCode))
                {
                    BillHandleResultException.ThrowError(string.Format((UserConfigSetting.innerstypesaleralation == 1 ? "单据第{0}行,【{1}】不是一个有效的往来单位明细,或者不是当前分支机构记账范围内的分支机构!" : "单据第{0}行,【{1}】不是一个有效的往来单位明细!"), detailsInfo.__RowIndex + 1, detailsInfo.CFullName));
                }

                if (buztype == null && "1132".Split(',').Contains(detailsInfo.CUserCode))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行,【{1}】不是一个有效的分支机构明细！", detailsInfo.__RowIndex + 1, detailsInfo.CFullName));
                }

                BillHandleResultException.ThrowError(buztype == null,string.Format("单据第{0}行，【{1}】不是一个有效的会计明细科目！", detailsInfo.__RowIndex + 1, detailsInfo.CFullName));



                //Baisc Check
                BillHandleResultException.ThrowError(detailsInfo.CUserCode == "1132" && detailsInfo.SID == AccountCredenceBillEntity.SID, "不能调整本单据所属分支机构的内部应收！");
                // Rows with code 1132 must also use currency ID 1.
                BillHandleResultException.ThrowError(detailsInfo.CUserCode == "1132" && detailsInfo.CID != 1, string.Format("单据第{0}行，业务项目为内部应收时币种只能选择本位币！", detailsInfo.__RowIndex + 1));
                BillHandleResultException.ThrowError(detailsInfo.J_Total <= decimal.Zero && detailsInfo.D_Total <= decimal.Zero, string.Format("单据第{0}行，借贷方金额不能为零或负数！", detailsInfo.__RowIndex + 1));
                BillHandleResultException.ThrowError(detailsInfo.J_Total > decimal.Zero && detailsInfo.D_Total > decimal.Zero, string.Format("单据第{0}行，借贷方只能有一方金额大于零，另一方必须等于零！", detailsInfo.__RowIndex + 1));
                // A negative amount on either side is rejected.
                BillHandleResultException.ThrowError(detailsInfo.J_Total < decimal.Zero || detailsInfo.D_Total < decimal.Zero, string.Format("单据第{0}行，借贷方金额不能为负数！", detailsInfo.__RowIndex + 1));

                // The totals are added only after every check for the row has run.
                Hj_J += detailsInfo.J_Total;
                Hj_D += detailsInfo.D_Total;
            }

            // The bill must balance with a positive total; for example rows with debit 100, credit
            // 60 and credit 40 give 100 on each side and pass, while debit 100 with credit 90
            // fails.
            BillHandleResultException.ThrowError(Hj_J != Hj_D || Hj_J <= decimal.Zero || Hj_D <= decimal.Zero, "单据合计中，本位币借方金额合计不等于本位币贷方金额合计 或 本位币借贷方有一方金额合计小于等于零，请确认后重试！");
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(AccountCredenceBillEntity.BillDate, AccountCredenceBillEntity.BillType, AccountCredenceBillEntity.SID, false, -999);
        }

        /// <summary>
        /// Run when the bill is completed, this is the code check that CheckBillIndex leaves out
        /// for drafts under creation-time setting "2".
        /// </summary>
        public void PassProcessValidation()
        {
            //只有编号延迟生成且编号不允许重复时 才在完成时检查
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AccountCredenceBillEntity.BillType, AccountCredenceBillEntity.BillCode, AccountCredenceBillEntity.BillNumberId);
            }
        }

        private string CheckItemsCid(int sid,string usercode,int itemCid,int row,string itemName)
        {
            
            return string.Empty;
        }
        private bool IsEndModRate(long billnumberid)
        {
            return false;
        }
    }
}
