/*
 * Validates a processing-fee add bill in a fixed order: header checks, then detail checks, then
 * end-of-bill checks, then a save-time check that depends on the account set's mode. The database
 * context and bill entity are set once in the constructor and read by every check. Each concrete
 * rule is delegated to a CommonDomainValidator built over that same context. PassProcessValidation
 * is a separate, lighter entry point that only rechecks the bill code under one bill-code timing
 * setting.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models.Properties;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Validation
{
    public class ProcessingFeeAddBillDomainValidator : IProcessingFeeAddBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected ProcessingFeeAddBillEntity ProcessingFeeAddBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The helper validator is created here from the same context, so all delegated checks
        /// query the same database connection as this class.
        /// </summary>
        public ProcessingFeeAddBillDomainValidator(DbContext dbContext, ProcessingFeeAddBillEntity processingFeeAddBillEntity)
        {
            this.DbContext = dbContext;
            this.ProcessingFeeAddBillEntity = processingFeeAddBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs the header checks first, then the details, then the bill end, and finally the
        /// mode-specific save check.
        /// </summary>
        public void ProcessValidation()
        {
            #region 单据头验证
            this.CheckBillIndex();
            #endregion

            #region 单据明细验证
            this.CheckBillDetails();
            #endregion

            #region 单据尾验证
            this.CheckBillEnd();
            // Runs last, after the end-of-bill checks, and passes the bill's date, type, account
            // set and opening-bill flag.
            BeforeSaveIndexValidate();
            #endregion
        }

        #region 单据明细验证
        /// <summary>
        /// 单据明细验证
        /// </summary>
        public void CheckBillDetails()
        {
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
        }
        #endregion

        #region 单据尾验证

        /// <summary>
        /// 单据尾验证
        /// </summary>
        public void CheckBillEnd()
        {
            //验证预(后)付款金额合计
            ValidatorUtil.CheckPreferenceMoney(ProcessingFeeAddBillEntity.PreferenceMoney, ProcessingFeeAddBillEntity.NPreferenceMoney, ProcessingFeeAddBillEntity.Maker);

            //验证单据是否超额收付款
            CheckOutOfPayMoney();

            //检查授信额度
            CheckArLimit();
        }
        #endregion

        #region 检查单据头
        /// <summary>
        /// 检查单据头
        /// </summary>
        public void CheckBillIndex()
        {
            // Checks the account set before any bill-code or account-item check runs.
            ValidatorUtil.CheckValidateAccount();  //账套合法性

            // Bill-code uniqueness is checked only when the system setting forbids repeated codes;
            // if repeats are allowed, every branch below is skipped.
            if ((!Config.UserConfigSetting.BillCodeAllowRepeat)) //系统级：允许单据编码重复
            {
                // A draft is skipped here when BillCodeCreateTime is "2". PassProcessValidation
                // covers that case with a confirm-style check instead.
                if (!(ProcessingFeeAddBillEntity.Draft && Config.UserConfigSetting.BillCodeCreateTime == "2"))  //只要单据编码创建时间不是 选择设置单据编码时　就查
                {
                    // Non-drafts are always checked. Drafts are checked here only when repeat
                    // alerts are on; for example, Draft=true with AlertBillCodeRepeat=false falls
                    // through to the CheckBillCodeWithAuto branch below.
                    if ((Config.UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeAddBillEntity.Draft) || !ProcessingFeeAddBillEntity.Draft)
                    {
                        // The IfBillCode setting chooses between the plain check and the confirm
                        // variant.
                        if (!Config.UserConfigSetting.IfBillCode) //验证不确认
                        {
                            ValidatorUtil.CheckBillCode(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
                        }
                        else   //验证确认
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
                        }
                    }
                    //表示不警告，且当前为保存，不做检查
                    else if (!Config.UserConfigSetting.AlertBillCodeRepeat && ProcessingFeeAddBillEntity.Draft)
                    {
                        // Reached only for drafts when repeat alerts are off, where the auto
                        // variant is used.
                        ValidatorUtil.CheckBillCodeWithAuto(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
                    }
                }
            }

            // Validates the account item against the bill's ARAPACID and account set. The currency
            // check below uses the same pair together with CID.
            ValidatorUtil.CheckAcItems(ProcessingFeeAddBillEntity.ARAPACID, ProcessingFeeAddBillEntity.SID);  //账套科目表

            ValidatorUtil.CheckCid(ProcessingFeeAddBillEntity.ARAPACID, ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.CID); //币种

            // Checks the bill date for an account set that is opened independently, passing the
            // draft and opening-bill flags and a fixed final argument of 0.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.IsIni, ProcessingFeeAddBillEntity.BillDate, ProcessingFeeAddBillEntity.Draft, ProcessingFeeAddBillEntity.BillType, 0);

            // The opening-bill check is skipped when ModifyAuditBill is 1, which marks an edit to
            // an already audited bill.
            if (ProcessingFeeAddBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(ProcessingFeeAddBillEntity.IsIni, ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.BillNumberId, ProcessingFeeAddBillEntity.BillType);//期初单据
            }
        }
        #endregion

        #region 此验证点专门用来校验单据保存或审核时对不同模式账套时的验证
        /// <summary>
        /// 此验证点专门用来校验单据保存或审核时对不同模式账套时的验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Forwards the date, type, account set and opening-bill flag to the shared pre-save
            // check, with a fixed final argument of -999.
            ValidatorUtil.BeforeSaveIndexValidate(ProcessingFeeAddBillEntity.BillDate, ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.SID, ProcessingFeeAddBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 只做了检查单据编号合法性，检查是否已经检查过库存
        /// </summary>
        public void PassProcessValidation()
        {
            //添加单据编号设置时机 选择设置单据编码时　在保存时在进行检验，不确认 检查单据编号是否合法
            if (Config.UserConfigSetting.BillCodeCreateTime == "2" && (!Config.UserConfigSetting.BillCodeAllowRepeat))
            {
                // Runs only when BillCodeCreateTime is "2" and repeated codes are forbidden, the
                // same case that CheckBillIndex skips for drafts.
                ValidatorUtil.CheckBillCodeWithConfirm(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode, ProcessingFeeAddBillEntity.BillNumberId);
            }
        }

        #endregion

        #region 单据尾验证

        /// <summary>
        /// 验证单据是否超额收付款
        /// </summary>
        private void CheckOutOfPayMoney()
        {

        }
        #endregion

        #region 单据明细

        /// <summary>
        /// 检查最低折扣,进价
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {

        }

        /// <summary>
        /// 通用明细验证
        /// </summary>
        private void CheckCommonDetails()
        {

        }

        /// <summary>
        /// 检查价格
        /// </summary>
        private void CheckPrice()
        {

        }

        /// <summary>
        /// 检查数量储位...
        /// </summary>
        private void CheckStockQty()
        {

        }


        /// <summary>
        /// 检查订单
        /// </summary>
        private void CheckOrder()
        {

        }
        #endregion

        #region 检查授信额度
        /// <summary>
        /// 检查授信额度
        /// </summary>
        private void CheckArLimit()
        {

        }
        #endregion




    }
}
