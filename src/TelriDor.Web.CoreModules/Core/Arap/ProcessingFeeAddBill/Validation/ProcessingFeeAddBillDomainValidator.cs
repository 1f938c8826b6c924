/*
 * Validates a processing-fee add bill before it is saved. Every value is read from the bill entity
 * given to the constructor, and the rule checks are handed to a CommonDomainValidator built on the
 * same database context. ProcessValidation runs four stages in a fixed order: the header checks,
 * the detail checks, the bill-end checks, and finally the pre-save header validation. Each stage
 * is also public, so a caller can run one alone. PassProcessValidation is a narrower entry point
 * that runs the confirm-style bill-code check under a single configuration.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Validation
{
    /// <summary>
    /// The validator keeps one bill entity for its whole lifetime, so each bill needs its own
    /// validator. No check method takes an entity argument; they all read the stored one.
    /// </summary>
    public class ProcessingFeeAddBillDomainValidator : IProcessingFeeAddBillDomainValidator
    {
        #region 属性
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 当前数据操作单据实体
        /// </summary>
        protected ProcessingFeeAddBillEntity ProcessingFeeAddBillEntity { get; set; }
        /// <summary>
        /// 公共检查工具类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// A null entity is not rejected here. It only shows up as a NullReferenceException in the
        /// first check that reads one of its fields.
        /// </summary>
        public ProcessingFeeAddBillDomainValidator(IDbContext dbContext, ProcessingFeeAddBillEntity processingFeeAddBillEntity)
        {
            IDbContext = dbContext;
            ProcessingFeeAddBillEntity = processingFeeAddBillEntity;
            // ValidatorUtil is built on the same dbContext, so the shared checks run through the
            // context the caller supplied.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 检查方法
        /// <summary>
        /// 单据通过检查
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否改变，单据保存才传</param>
        /// <param name="IsPreSaveCheck">保存前检查（保存前检查时matchBillItemField不检查空项）</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // IsPreSaveCheck is not passed on. Details always receive false for it, and the bill
            // end always receives true for both flags, whatever the caller passes.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            // 单据保存业务实体检查
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 单据明细数据检查
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否改变，单据保存才传</param>
        /// <param name="IsPreSaveCheck">保存前检查（保存前检查时matchBillItemField不检查空项）</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // 销售价格不可低于最低折扣检查
            this.CheckBuyOrSaleMinDiscount();
            // 公共检查 TotalMoney RealMoney Cost
            this.CheckCommonDetails();
            // 价格检查  OPrice Price
            this.CheckPrice();
            // 库存不足检查
            this.CheckStockQty();
            // 订单单号 
            this.CheckOrder();
        }

        /// <summary>
        /// 单据尾检查（总金额等）
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否改变，单据保存才传</param>
        /// <param name="IsPreSaveCheck">保存前检查（保存前检查时matchBillItemField不检查空项）</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Passes both PreferenceMoney and NPreferenceMoney, together with the maker's id, to
            // the shared validator, which decides what is allowed.
            this.ValidatorUtil.CheckPreferenceMoney(this.ProcessingFeeAddBillEntity.PreferenceMoney, this.ProcessingFeeAddBillEntity.NPreferenceMoney, this.ProcessingFeeAddBillEntity.Maker);
            // 超过应付金额
            this.CheckOutOfPayMoney();
            // 检查客户授信金额
            this.CheckArLimit();
        }

        /// <summary>
        /// 单据抬头检查
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // 账套
            ValidatorUtil.CheckValidateAccount();
            // Duplicate-code checking is skipped entirely when BillCodeAllowRepeat is on, or for a
            // draft when BillCodeCreateTime is "2". Otherwise, a non-draft, or a draft with
            // AlertBillCodeRepeat on, gets CheckBillCode or CheckBillCodeWithConfirm. A draft with
            // AlertBillCodeRepeat off falls to CheckBillCodeWithAuto. Example: with Draft true,
            // BillCodeCreateTime anything but "2", AlertBillCodeRepeat false and
            // BillCodeAllowRepeat false, this test passes, the inner test fails, and
            // CheckBillCodeWithAuto runs.
            if (!UserConfigSetting.BillCodeAllowRepeat && !(ProcessingFeeAddBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // 重复性检查
                if ((UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeAddBillEntity.Draft) || !ProcessingFeeAddBillEntity.Draft)
                {
                    // IfBillCode chooses the confirm variant over the plain check. Both receive
                    // the same bill type, code and bill id.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // 单据编号检查
                        this.ValidatorUtil.CheckBillCode(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);

                    }
                    else
                    {
                        // 单据编号检查
                        this.ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeAddBillEntity.Draft)
                {
                    // 单据编号检查
                    this.ValidatorUtil.CheckBillCodeWithAuto(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
                }
            }
            // 科目检查
            this.ValidatorUtil.CheckAcItems(this.ProcessingFeeAddBillEntity.ARAPACID, this.ProcessingFeeAddBillEntity.SID);
            // 填制人即权限所属部门检查，CID
            this.ValidatorUtil.CheckCid(this.ProcessingFeeAddBillEntity.ARAPACID, this.ProcessingFeeAddBillEntity.SID, this.ProcessingFeeAddBillEntity.CID);
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.IsIni, ProcessingFeeAddBillEntity.BillDate, ProcessingFeeAddBillEntity.Draft, ProcessingFeeAddBillEntity.BillType, 0);
            // When ModifyAuditBill is 1, the IsIni check is skipped. Any other value, including 0,
            // runs it.
            if (ProcessingFeeAddBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(ProcessingFeeAddBillEntity.IsIni, ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.BillNumberId, ProcessingFeeAddBillEntity.BillType);
            }
        }

        /// <summary>
        /// Public so it can run alone. ProcessValidation calls it last, after CheckBillEnd.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(ProcessingFeeAddBillEntity.BillDate,
                ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 用于业务层查询条件约束，不完整，仅仅验证是通过的，供业务使用
        /// </summary>
        public void PassProcessValidation()
        {
            // 单据编号检查
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // This runs whatever the Draft value. So a draft that skipped the duplicate check
                // in CheckBillIndex because BillCodeCreateTime is "2" still gets the confirm-style
                // check here. With BillCodeAllowRepeat on, nothing is checked.
                this.ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 超过应付金额检查
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }

        /// <summary>
        /// 采购最低折扣检查
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
        }

        /// <summary>
        /// 通用明细检查
        /// </summary>
        private void CheckCommonDetails()
        {
        }

        /// <summary>
        /// 价格检查
        /// </summary>
        private void CheckPrice()
        {
        }

        /// <summary>
        /// 库存检查
        /// </summary>
        private void CheckStockQty()
        {

        }
        
        /// <summary>
        /// 订单单号
        /// </summary>
        private void CheckOrder()
        {
        }


        /// <summary>
        /// 应收额度最低账期检查
        /// </summary>
        private void CheckArLimit()
        {
        }
        #endregion
    }
}
