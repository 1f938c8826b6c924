/*
 * Checks a sale invoice bill before it is saved. ProcessValidation runs four steps in a fixed
 * order, and only the header step, CheckBillIndex, has any checks. CheckBillIndex tests the
 * opening setting, then picks one of three bill-code duplicate checks from configuration and the
 * draft flag, then checks the receivable/payable account and the bill date. The entity and
 * DbContext come in through the constructor, and a CommonDomainValidator built on that same
 * context does the database lookups.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Validation
{
    using System;
    using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings.Exceptions;
    using Galbenia.Dependency;
    using TelriDor.DbConnection;

    public class SaleInvoiceBillDomainValidator : ISaleInvoiceBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected SaleInvoiceBillEntity SaleInvoiceBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public SaleInvoiceBillDomainValidator(DbContext dbContext, SaleInvoiceBillEntity saleInvoiceBillEntity)
        {
            this.DbContext = dbContext;
            this.SaleInvoiceBillEntity = saleInvoiceBillEntity;
            // The helper is given the caller's context, so its lookups use the same connection the
            // save is using.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// CheckBillDetails, CheckBillEnd and BeforeSaveIndexValidate have empty bodies, so every
        /// check here comes from CheckBillIndex.
        /// </summary>
        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            //1、检查是否开账
            BillHandleResultException.ThrowError(UserConfigSetting.IniCanModify.ToLower() == "0", "业务系统还没有开账，不能保存！");

            //判断是否允许单据编号重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //是否指定报错方式 0.不报错，保存时创建新编号 1.提示告警，弹出警告框 2. 提示告警，继续保存
                //判断保存类型 如果为暂存、且单据编号方式为2时不报错
                if(!(this.SaleInvoiceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // A non-draft bill is always checked here. A draft is checked only when
                    // AlertBillCodeRepeat is on. For example, Draft true with AlertBillCodeRepeat
                    // false skips this branch and falls to the auto-numbering check below.
                    if ((UserConfigSetting.AlertBillCodeRepeat && this.SaleInvoiceBillEntity.Draft) || !this.SaleInvoiceBillEntity.Draft)
                    {
                        // IfBillCode chooses between the confirm variant and the plain duplicate
                        // check. Both get the bill's own BillNumberID along with the type and
                        // code.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            //2、单据编号重复检查
                            ValidatorUtil.CheckBillCode(SaleInvoiceBillEntity.BillType, SaleInvoiceBillEntity.BillCode , SaleInvoiceBillEntity.BillNumberID);
                        }
                        else
                        {
                            //2、单据编号重复检查
                            ValidatorUtil.CheckBillCodeWithConfirm(SaleInvoiceBillEntity.BillType, SaleInvoiceBillEntity.BillCode , SaleInvoiceBillEntity.BillNumberID);
                        }
                    }
                    //flag标志单据类型单据，此时判断是否不允许重复改为了不报错边生成新号保存
                    else if (!UserConfigSetting.AlertBillCodeRepeat && this.SaleInvoiceBillEntity.Draft)
                    {
                        //2、单据编号重复检查
                        ValidatorUtil.CheckBillCodeWithAuto(SaleInvoiceBillEntity.BillType, SaleInvoiceBillEntity.BillCode, SaleInvoiceBillEntity.BillNumberID);
                    }
                }
            }

            //3、检查应收应付科目是否存在
            ValidatorUtil.CheckAcItems( SaleInvoiceBillEntity.ARAPACID , SaleInvoiceBillEntity.SID);

            //检查单据日期合法性 独立启用账套检查
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.SaleInvoiceBillEntity.SID, this.SaleInvoiceBillEntity.IsIni, this.SaleInvoiceBillEntity.BillDate, this.SaleInvoiceBillEntity.Draft, this.SaleInvoiceBillEntity.BillType, 0);
        }

        public void CheckBillDetails()
        {
        }

        public void CheckBillEnd()
        {
        }
        public void BeforeSaveIndexValidate()
        {
            //保存前校验方法
        }
        /// <summary>
        /// ProcessValidation does not call this method, and its body is empty.
        /// </summary>
        public void PassProcessValidation()
        {
        }
    }
}
