/*
 * Validates a production QC rejection bill before it is saved, doing every lookup through the
 * database context it is given. ProcessValidation runs the header check, then the detail check,
 * then the end and pre-save hooks, in that order. The header check verifies the account, checks
 * the bill code for repeats and checks the bill date. The detail check confirms that each row
 * still refers to an existing QC fail record with the same quantity. Failures are reported through
 * BillHandleResultException.ThrowError, using the 1-based row number for detail rows.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;
using Bill_SelfMadeQCFailBillEntity = TelriDor.Repository.Entitys.SelfMade.Bill_SelfMadeQCFailBillEntity;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCReject
{
    class SelfMadeQCRejectBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected Bill_SelfMadeQCRejectBillEntity selfMadeQCRejectBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public SelfMadeQCRejectBillDomainValidator(IDbContext dbContext, Bill_SelfMadeQCRejectBillEntity _selfMadeQCRejectBillEntity)
        {
            this.IDbContext = dbContext;
            this.selfMadeQCRejectBillEntity = _selfMadeQCRejectBillEntity;
            // The helper is built on the same context, so its checks and the detail query work
            // through one database context.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <param name="IsCruxDataModify">是否关键数据修改</param>
        /// <param name="IsPreSaveCheck">是否是保存或草稿前的检查</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // --单据表头---------------------------------
            CheckBillIndex(IsCruxDataModify);

            // --单据明细-------------------------------
            CheckBillDetails(IsCruxDataModify, false);

            // --单据尾部-------------------------------
            CheckBillEnd(true, true);
            //单据保存整体处理前进行最后一次验证
            BeforeSaveIndexValidate();
        }

        #region 单据各模块检查方法
        /// <summary>
        /// 检查单据单头
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before the bill-code and date checks.
            this.ValidatorUtil.CheckValidateAccount();
            #region 检查单号是否存在
            //单据编号和供应商编号不允许重复
            if (UserConfigSetting.BillCodeAllowRepeat == false)
            {
                // Reached only when codes may not repeat: with AlertBillCodeRepeat on, IfBillCode
                // false picks the plain check and true picks the confirm variant, while with it
                // off the auto variant runs; when BillCodeAllowRepeat is true no code check runs
                // at all.
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (UserConfigSetting.IfBillCode == false)
                    {
                        ValidatorUtil.CheckBillCode(selfMadeQCRejectBillEntity.BillType, this.selfMadeQCRejectBillEntity.BillCode, this.selfMadeQCRejectBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(selfMadeQCRejectBillEntity.BillType, this.selfMadeQCRejectBillEntity.BillCode, this.selfMadeQCRejectBillEntity.BillNumberId);
                    }
                }
                else if (UserConfigSetting.AlertBillCodeRepeat == false)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(selfMadeQCRejectBillEntity.BillType, this.selfMadeQCRejectBillEntity.BillCode, this.selfMadeQCRejectBillEntity.BillNumberId);
                }
            }
            #endregion

            #region 单据用途操作日期不能大于独立期初日期

            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.selfMadeQCRejectBillEntity.SID, false, 
                this.selfMadeQCRejectBillEntity.BillDate,this.selfMadeQCRejectBillEntity.Draft,
                selfMadeQCRejectBillEntity.BillType, 0);
            #endregion
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        private void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Each key part is collected into its own set, and the query filters each column by
            // its own set, so it can return records whose combination matches no row; for example,
            // rows (10, 5, 1) and (11, 5, 2) also admit a record (10, 5, 2). With no details, all
            // three sets are empty and the loop checks nothing.
            var fromBillNumberIDs = selfMadeQCRejectBillEntity.Details.Select(a => a.FromBillNumberID).Distinct();
            var fromBillTypes = selfMadeQCRejectBillEntity.Details.Select(a => a.FromBillType).Distinct();
            var fromFailBillIDs = selfMadeQCRejectBillEntity.Details.Select(a => a.FromFailBillID).Distinct();
            //查询不良记录 
            var fromBills = IDbContext.Queryable<Bill_SelfMadeQCFailBillEntity>().Where(a => fromBillNumberIDs.Contains(a.BillNumberId) && fromBillTypes.Contains((int)a.BillType) && fromFailBillIDs.Contains(a.ID))
                .Select(a => new { FromBillNumberID = a.BillNumberId, FromBillType = (int)a.BillType, FromFailBillID = a.ID, a.Qty }).ToList().ToLookup(a => string.Format("{0}_{1}_{2}", a.FromBillNumberID, a.FromBillType, a.FromFailBillID));
            //第一步检查【订单明细商品是否存在】
            foreach (var item in selfMadeQCRejectBillEntity.Details)
            {
                // The lookup is keyed on the full "{number}_{type}_{failID}" string, which filters
                // out the query's per-column over-match; a missing key yields an empty sequence
                // rather than null, so the Count test is what catches a deleted record.
                var t = fromBills[string.Format("{0}_{1}_{2}", item.FromBillNumberID, item.FromBillType, item.FromFailBillID)];

                if (t == null || t.Count() <= 0)
                {
                    // Row numbers shown to the user are __RowIndex + 1, so index 0 reads as row 1.
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的生产质检记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                }
                // Only the first matching record is compared, by exact decimal equality: 3.5
                // against 3.50 passes, and 3.4 against 3.5 fails.
                if (item.Qty != t.FirstOrDefault().Qty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品数量与生产质检记录数量不相等不能保存，请确认后重试！", item.__RowIndex + 1));
                }
            }
        }

        /// <summary>
        /// 检查单据尾部
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        private void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }
        #endregion
        private void BeforeSaveIndexValidate()
        {
         
        }
    }
}
