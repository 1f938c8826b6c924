/*
 * Checks a subcontract QC reject bill before it is saved and reports a broken rule through
 * BillHandleResultException. The constructor binds a database context and the bill.
 * ProcessValidation runs the header checks (accounting set, bill code, bill date) before the
 * detail checks, and the detail checks compare each row with the production QC fail record it
 * references.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Repository.Entitys;

using JalviTec.ORM;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCReject
{
    /// <summary>
    /// Each instance is bound to the bill passed to its constructor, and every check reads that one
    /// bill.
    /// </summary>
    class SubcontractQCRejectBillDomainValidator
    {
        /// <summary>
        /// Used by CheckBillDetails to read the source fail records; the same context is handed to
        /// ValidatorUtil.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        protected Bill_SubcontractQCRejectBillEntity subcontractQCRejectBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper for the accounting-set, bill-code and bill-date checks, built in the
        /// constructor from the same context.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Neither argument is checked for null; a null bill only shows up when a check reads it.
        /// </summary>
        public SubcontractQCRejectBillDomainValidator(IDbContext dbContext, Bill_SubcontractQCRejectBillEntity _subcontractQCRejectBillEntity)
        {
            this.IDbContext = dbContext;
            this.subcontractQCRejectBillEntity = _subcontractQCRejectBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }


        /// <summary>
        /// IsCruxDataModify is forwarded to the header and detail checks, and the header checks run
        /// first, so a header failure is reported before any row error.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            this.BeforeSaveIndexValidate();
        }



        /// <summary>
        /// 检查主体信息
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查有效会计账套
            ValidatorUtil.CheckValidateAccount();

            // When BillCodeAllowRepeat is true, no bill-code check runs. Otherwise exactly one
            // runs: the plain check if alerting is on and IfBillCode is off, the confirm check if
            // both are on, and the automatic-number check if alerting is off.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //单据编号校验:如果配置单据编号允许重复为false时才需要校验单据编号
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        //单据编号校验:提示用户是否重复,重复不能保存
                        ValidatorUtil.CheckBillCode(subcontractQCRejectBillEntity.BillType, subcontractQCRejectBillEntity.BillCode, subcontractQCRejectBillEntity.BillNumberId);
                    }
                    else
                    {
                        //单据编号校验:提示用户是否重复,重复可以选择保存
                        ValidatorUtil.CheckBillCodeWithConfirm(subcontractQCRejectBillEntity.BillType, subcontractQCRejectBillEntity.BillCode, subcontractQCRejectBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    //单据编号校验:自动获取最新编号
                    ValidatorUtil.CheckBillCodeWithAuto(subcontractQCRejectBillEntity.BillType, subcontractQCRejectBillEntity.BillCode, subcontractQCRejectBillEntity.BillNumberId);
                }
            }


            // The date check runs whatever the bill-code settings are, and it receives the bill's
            // SID, date, draft flag and type.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(subcontractQCRejectBillEntity.SID, false, subcontractQCRejectBillEntity.BillDate, subcontractQCRejectBillEntity.Draft, subcontractQCRejectBillEntity.BillType, 0);
        }

        private void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

            // Each key part is collected into its own distinct set, so the query can return rows
            // that pair values from different details. For example, details (1,5,10) and (2,5,20)
            // also let a source row (1,5,20) through. The lookup keyed on all three parts joined
            // with underscores still matches each detail to its exact row.
            var fromBillNumberIDs = subcontractQCRejectBillEntity.Details.Select(a => a.FromBillNumberID).Distinct();
            var fromBillTypes = subcontractQCRejectBillEntity.Details.Select(a => a.FromBillType).Distinct();
            var fromFailBillIDs = subcontractQCRejectBillEntity.Details.Select(a => a.FromFailBillID).Distinct();

            //取出原始单据的关联数据
            var sourcedetailRecords = IDbContext.Queryable<Bill_SubcontractQCFailBillEntity>()
               .Where(a => fromBillNumberIDs.Contains(a.BillNumberId) && fromBillTypes.Contains(a.BillType) && fromFailBillIDs.Contains(a.ID))
               .Select(a => new { a.BillNumberId, a.BillType, a.ID, a.Qty })
               .ToList().ToLookup(a => string.Format("{0}_{1}_{2}", a.BillNumberId, a.BillType, a.ID));

            //检查单据明细
            foreach (var entity in subcontractQCRejectBillEntity.Details)
            {
                //通过主表的行明细编号确认更改的是那一行明细
                var record = sourcedetailRecords[string.Format("{0}_{1}_{2}", entity.FromBillNumberID, entity.FromBillType, entity.FromFailBillID)];
                // A lookup returns an empty sequence for a missing key, so the count test is what
                // catches a deleted or altered source row.
                if (record == null || record.Count() <= 0)
                {
                    // __RowIndex counts from zero, so the message adds one; index 0 is shown as
                    // row [1].
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的生产质检记录已被删除或修改，请确认后重试！", (entity.__RowIndex + 1)));
                }
                // The quantity must match exactly, and only the first source row for the key is
                // compared. A detail quantity of 10 against a source Qty of 9.5 is rejected.
                if (entity.Qty != record.FirstOrDefault().Qty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品数量与生产质检记录数量不相等不能保存，请确认后重试！", (entity.__RowIndex + 1)));
                }
            }
        }

        /// <summary>
        /// 检查对账
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }

        private void BeforeSaveIndexValidate()
        {
        }

    }
}
