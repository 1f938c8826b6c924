/*
 * Validates a buy invoice bill's header before it is saved. The constructor keeps the database
 * context and the bill entity, and builds a CommonDomainValidator over the same context.
 * ProcessValidation then runs four stages in a fixed order. Only the header stage holds checks: it
 * requires the system to be opened, picks a bill-code duplicate check from the configuration and
 * draft state, then checks the account item and the bill date.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain;
using CoreConfig = TelriDor.Web.Config.UserConfigSetting;

namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Validation
{
    public class BuyInvoiceBillDomainValidator : IBuyInvoiceBillDomainValidator, IDomainValidator
    {
        #region 属性
        protected IDbContext IDbContext { get; set; }
        protected BuyInvoiceBillEntity BuyInvoiceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        #endregion

        #region IBuyInvoiceBillDomainValidator 成员
        /// <summary>
        /// The entity is a class, so only its reference is stored; changes made to it before
        /// ProcessValidation is called are seen by the checks.
        /// </summary>
        public BuyInvoiceBillDomainValidator(IDbContext dbContext, BuyInvoiceBillEntity buyinvoiceBillEntity)
        {
            IDbContext = dbContext;
            BuyInvoiceBillEntity = buyinvoiceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The header check runs first, so its checks come before anything the later stages add.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //1.保存单据业务时,主表检查
            CheckBillIndex(IsCruxDataModify);
            //2.保存单据业务时,明细检查
            CheckBillDetails(IsCruxDataModify, false);
            //3.保存单据业务时,单据整体的检查
            CheckBillEnd(true, true);
            //4.保存前主表检查
            BeforeSaveIndexValidate();
        }

        //业务单据主表检查
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The error condition holds only when the setting is exactly "0"; any other value lets
            // validation go on.
            BillHandleResultException.ThrowError(CoreConfig.IniCanModify.ToLower() == "0", "业务系统还没有开账，不能保存！");

            //单据编码存在性检查，如果允许单据编码重复则不检查
            if (!CoreConfig.BillCodeAllowRepeat && (!BuyInvoiceBillEntity.Draft || !(CoreConfig.BillCodeCreateTime == "2")))
            {
                // This condition reduces to AlertBillCodeRepeat or not Draft. Non-draft bills
                // always take this branch, and drafts take it only when the alert is on. The
                // else-if covers exactly the remaining case, so one of the two runs.
                if (!(!CoreConfig.AlertBillCodeRepeat || !BuyInvoiceBillEntity.Draft) || !BuyInvoiceBillEntity.Draft)
                {
                    // IfBillCode chooses between the plain duplicate check and the confirm
                    // variant.
                    if (!CoreConfig.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(BuyInvoiceBillEntity.BillType, BuyInvoiceBillEntity.BillCode, BuyInvoiceBillEntity.BillNumberID);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyInvoiceBillEntity.BillType, BuyInvoiceBillEntity.BillCode, BuyInvoiceBillEntity.BillNumberID);
                    }
                }
                else if (!CoreConfig.AlertBillCodeRepeat && BuyInvoiceBillEntity.Draft)
                {
                    // Drafts with the repeat alert off use the auto variant instead.
                    ValidatorUtil.CheckBillCodeWithAuto(BuyInvoiceBillEntity.BillType, BuyInvoiceBillEntity.BillCode, BuyInvoiceBillEntity.BillNumberID);
                }
            }

            //科目存在性检查
            ValidatorUtil.CheckAcItems(BuyInvoiceBillEntity.ARAPACID, BuyInvoiceBillEntity.SID);
            //开帐后的随时录入检查
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyInvoiceBillEntity.SID, BuyInvoiceBillEntity.IsIni, BuyInvoiceBillEntity.BillDate, BuyInvoiceBillEntity.Draft, BuyInvoiceBillEntity.BillType, 0);
        }
        //业务单据明细检查
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }
        //业务整体检查
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }
        /// <summary>
        /// ProcessValidation calls this last; its body is empty, so it adds no checks.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

        }
        public void PassProcessValidation()
        {

        }
        #endregion
    }
}
