/*
 * Checks a quality-inspection report before SaveCore writes it, reading the database through the
 * caller's context and transaction. ProcessValidation runs the header checks, then the per-row
 * source check, then two final steps that do nothing. A failing check raises
 * BillHandleResultException, which the domain service's Save turns into a result after a rollback.
 * The explicit interface members only forward to the private checks.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Validation
{
    /// <summary>
    /// 验证类：实现验证逻辑
    /// </summary>
    class BuyQCItemsBillDomainValidator : IBuyQCItemsBillDomainValidator
    {
        /// <summary>
        /// Queries made here use this context's transaction, so they see rows written earlier in
        /// the same save.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 质检报告实体
        /// </summary>
        protected BuyQCItemsBillEntity BuyQCItemsBillEntity { get; set; }

        /// <summary>
        /// 验证工具类，实现验证代码的复用
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 初始化属性
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="buyQCItemsBillEntity"></param>
        public BuyQCItemsBillDomainValidator(IDbContext dbContext, BuyQCItemsBillEntity buyQCItemsBillEntity)
        {
            IDbContext = dbContext;
            BuyQCItemsBillEntity = buyQCItemsBillEntity;
            // The shared validator gets the same context, so its duplicate-code and date checks
            // run in the same transaction.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 分步验证
        /// </summary>
        /// <param name="IsCruxDataModify">false：核心数据未被修改  true：核心数据已修改</param>
        /// <param name="IsPreSaveCheck">false：是保存时调用  true：是预保存前调用，用于快速失败</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Runs the header checks first, so an account or bill-code failure stops validation
            // before any row query is made.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 头部校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillIndex(bool IsCruxDataModify)
        {
            // Checks the account before the bill-code and date rules.
            ValidatorUtil.CheckValidateAccount();
            //否保持单据编码不重复
            if (!UserConfigSetting.BillCodeAllowRepeat && !(BuyQCItemsBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                //判断单据编号是否设置为自动生成，且为暂存状态，此时不需要验证单据编号是否重复
                if ((UserConfigSetting.AlertBillCodeRepeat && BuyQCItemsBillEntity.Draft) || !BuyQCItemsBillEntity.Draft)
                {
                    //检查单据编号是否重复
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // Duplicate-code checks are skipped when BillCodeAllowRepeat is set, or
                        // when the bill is Draft and BillCodeCreateTime is "2". Otherwise a
                        // non-draft bill, or a draft with AlertBillCodeRepeat set, uses
                        // CheckBillCode when IfBillCode is false and CheckBillCodeWithConfirm when
                        // it is true.
                        ValidatorUtil.CheckBillCode(BuyQCItemsBillEntity.BillType, BuyQCItemsBillEntity.BillCode, BuyQCItemsBillEntity.BillNumberID);
                    }
                    else
                    {
                        // Example: Draft false and IfBillCode true take this branch. Draft true
                        // with AlertBillCodeRepeat false and BillCodeCreateTime "1" goes to
                        // CheckBillCodeWithAuto instead.
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyQCItemsBillEntity.BillType, BuyQCItemsBillEntity.BillCode, BuyQCItemsBillEntity.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && BuyQCItemsBillEntity.Draft)
                {
                    //检查单据编号是否重复
                    ValidatorUtil.CheckBillCodeWithAuto(BuyQCItemsBillEntity.BillType, BuyQCItemsBillEntity.BillCode, BuyQCItemsBillEntity.BillNumberID);
                }
            }
            // Runs for every bill, draft or not, after the code checks.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyQCItemsBillEntity.SID, false, BuyQCItemsBillEntity.BillDate, BuyQCItemsBillEntity.Draft, BuyQCItemsBillEntity.BillType, 0);

        }

        /// <summary>
        /// 明细行校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            foreach (BuyQCItemsBillDetailEntity detail in BuyQCItemsBillEntity.Details)
            {
                // For each detail row, it looks up the purchase row using the header's source
                // number, type and row ID and the header's PID. A match needs all four values to
                // agree.
                var result = IDbContext.QueryFirstOrDefault("SELECT PID FROM Bill_BuyBill WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@ID AND PID=@PID",new { BillNumberID= BuyQCItemsBillEntity.FromBillNumberID,BillType= BuyQCItemsBillEntity.FromBillType, ID= BuyQCItemsBillEntity.FromBillID,PID= BuyQCItemsBillEntity.PID },this.IDbContext.Transaction);
                if (result==null)
                {
                    // Throws on the first row with no match and ends validation, so the save rolls
                    // back. An empty Details list skips this check.
                    BillHandleResultException.ThrowError($"该质检报告的来源行已经被删除或商品已变更了，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 底部校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        private void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }


        /// <summary>
        /// 最后保存之前的一次检验
        /// </summary>
        private void BeforeSaveIndexValidate()
        {
        }

        #region 没有指定规范
        /// <summary>
        /// The interface entry points forward to the same private checks that ProcessValidation
        /// uses.
        /// </summary>
        void IDomainValidator.CheckBillIndex(bool IsCruxDataModify)
        {
            CheckBillIndex(IsCruxDataModify);
        }

        void IDomainValidator.CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
        }

        void IDomainValidator.CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillEnd(IsCruxDataModify, IsPreSaveCheck);
        }

        void IDomainValidator.BeforeSaveIndexValidate()
        {
            BeforeSaveIndexValidate();
        }

        public void PassProcessValidation()
        {
        }
        #endregion
    }

}
