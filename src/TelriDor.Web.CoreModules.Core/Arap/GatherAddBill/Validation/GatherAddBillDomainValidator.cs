/*
 * Validates an other-receipt bill entity against the database before it is saved. The constructor
 * binds one DbContext and one GatherAddBillEntity, and every check reads that same entity.
 * ProcessValidation runs the header, detail, closing and pre-save checks in that order. Most of
 * the actual lookups are delegated to a CommonDomainValidator that shares the DbContext.
 * PassProcessValidation is a separate entry point that repeats the bill-code duplicate check with
 * the confirm variant when settings require it.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.BaseDataService.BaseDataInterface.Exceptions;
using TelriDor.Web.CommonModules.BillPermission.Service.Interface;
using TelriDor.Web.CommonModules.Validation.Dto.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Dto.Entity;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Logger.Interfaces;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Validation
{
    /// <summary>
    /// 其他收款单 领域校验类
    /// </summary>
    public class GatherAddBillDomainValidator : IGatherAddBillDomainValidator
    {
        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected DbContext DbContext { get; set; }


        /// <summary>
        /// 其他收款单实体
        /// </summary>
        protected GatherAddBillEntity GatherAddBillEntity { get; set; }


        /// <summary>
        /// 公共领域校验工具类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }


        /// <summary>
        /// The entity is captured once, so a caller must create a new validator for each bill it
        /// validates.
        /// </summary>
        public GatherAddBillDomainValidator(DbContext dbContext, GatherAddBillEntity gatherAddBillEntity)
        {
            this.DbContext = dbContext;
            this.GatherAddBillEntity = gatherAddBillEntity;
            // The helper is built over the same DbContext, so its account, subject and bill-code
            // lookups use the caller's context.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 开启其他收款单校验
        /// </summary>
        public void ProcessValidation()
        {
            // The header checks run first, so the account and bill code are examined before any
            // detail or amount rule.
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            // The pre-save checks on date, account and opening-balance state run last, after the
            // entity's own rules.
            this.BeforeSaveIndexValidate();
        }
        
        /// <summary>
        /// 单据表头校验
        /// </summary>
        public void CheckBillIndex()
        {
            // The account check is unconditional and precedes the duplicate-code logic, so it
            // applies to drafts too.
            this.ValidatorUtil.CheckValidateAccount();

            //检验编号重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // Drafts skip the duplicate check here when BillCodeCreateTime is "2".
                // PassProcessValidation runs the confirm check under that setting instead.
                if (!(this.GatherAddBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                    // !Draft. Every non-draft enters this branch, while a draft enters only when
                    // repeat alerts are on.
                    if (UserConfigSetting.AlertBillCodeRepeat && this.GatherAddBillEntity.Draft || !this.GatherAddBillEntity.Draft)
                    {
                        // IfBillCode chooses between the plain duplicate check and the variant
                        // that asks for confirmation.
                        if (!UserConfigSetting.IfBillCode)
                            this.ValidatorUtil.CheckBillCode(this.GatherAddBillEntity.BillType, this.GatherAddBillEntity.BillCode, this.GatherAddBillEntity.BillNumberId);
                        else
                            this.ValidatorUtil.CheckBillCodeWithConfirm(this.GatherAddBillEntity.BillType, this.GatherAddBillEntity.BillCode, this.GatherAddBillEntity.BillNumberId);
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && this.GatherAddBillEntity.Draft)
                    {
                        // Only drafts with repeat alerts off reach this point. Example:
                        // Draft=true, AlertBillCodeRepeat=false and BillCodeCreateTime "1" make
                        // the first test true and the second false, which selects the auto
                        // variant.
                        this.ValidatorUtil.CheckBillCodeWithAuto(this.GatherAddBillEntity.BillType, this.GatherAddBillEntity.BillCode, this.GatherAddBillEntity.BillNumberId);
                    }
                }
            }

            //检查科目，科目是否存在
            this.ValidatorUtil.CheckAcItems(this.GatherAddBillEntity.ARAPACID, this.GatherAddBillEntity.SID);

            //检查资金去向
            this.ValidatorUtil.CheckCid(this.GatherAddBillEntity.ARAPACID, this.GatherAddBillEntity.SID, this.GatherAddBillEntity.CID);

            //当账户状态为独立结账，判断该账户所在组织是否已进行期初结账
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.GatherAddBillEntity.SID, this.GatherAddBillEntity.IsIni, this.GatherAddBillEntity.BillDate, this.GatherAddBillEntity.Draft, this.GatherAddBillEntity.BillType, 0);

            //检验单据选择的是否期初单，如果是且当前账户不是期初账户则报错
            if (this.GatherAddBillEntity.ModifyAuditBill != 1)//判断如果不是修改已审核的单据 才执行该验证
                this.ValidatorUtil.CheckIsiniBill(this.GatherAddBillEntity.IsIni, this.GatherAddBillEntity.SID, this.GatherAddBillEntity.BillNumberId, this.GatherAddBillEntity.BillType);
        }

        /// <summary>
        /// 单据细表校验
        /// </summary>
        public void CheckBillDetails()
        {
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
       
        }

        /// <summary>
        /// 单据最后的逻辑校验
        /// </summary>
        public void CheckBillEnd()
        {
            //检查优惠金额
            this.ValidatorUtil.CheckPreferenceMoney(this.GatherAddBillEntity.PreferenceMoney, this.GatherAddBillEntity.NPreferenceMoney, this.GatherAddBillEntity.Maker);
            //检查支出金额是否超期
            this.CheckOutOfPayMoney();
            //检查交易额度
            this.CheckArLimit();
        }

        /// <summary>
        /// 保存前的校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The entity supplies date, type, account and opening flag, and the call passes the
            // fixed value -999 as its last argument.
            this.ValidatorUtil.BeforeSaveIndexValidate(this.GatherAddBillEntity.BillDate, this.GatherAddBillEntity.BillType, this.GatherAddBillEntity.SID, this.GatherAddBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 通过校验，但可能有标记
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)//需要检测编号是否重复
            {
                // The confirm variant is used here whatever the values of IfBillCode and Draft.
                this.ValidatorUtil.CheckBillCodeWithConfirm(this.GatherAddBillEntity.BillType, this.GatherAddBillEntity.BillCode, this.GatherAddBillEntity.BillNumberId);
            }         
        }

        /// <summary>
        /// 检查支出金额是否超期
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }
        /// <summary>
        /// 买入和卖出单价不可低于最低折扣单价
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        { }

        /// <summary>
        /// 是否有细表
        /// 单价是否为负
        /// 以及大于的负值
        /// 
        /// 检查商品重复
        /// 批次重复，商品+批次重复
        /// </summary>
        private void CheckCommonDetails()
        {

        }

        /// <summary>
        /// 检查粘贴的数据价格是否为负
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
        /// 检查数组串表的序号是否正确
        /// </summary>
        private void CheckOrder()
        {
          
        }


        /// <summary>
        /// 检查交易额度
        /// </summary>
        private void CheckArLimit()
        {
        }
    }
}
