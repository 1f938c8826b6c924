/*
 * Implements the expense allocation validator contract with every check empty, so
 * ProcessValidation and PassProcessValidation return without throwing. ProcessValidation still
 * calls the header, detail, end and pre-save checks in the same order as the cash expense
 * validator. The constructor builds a CommonDomainValidator on the given context.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Validation
{
    public class ExpenseAllocateBillDomainValidator : IExpenseAllocateBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected ExpenseAllocateBillEntity ExpenseAllocateBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public ExpenseAllocateBillDomainValidator(IDbContext dbContext, ExpenseAllocateBillEntity expenseAllocateBillEntity)
        {
            this.IDbContext = dbContext;
            this.ExpenseAllocateBillEntity = expenseAllocateBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// IsPreSaveCheck is not passed on: the detail checks get false, and the end check gets
        /// true for both of its flags.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //无
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //无
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //无
        }

        public void BeforeSaveIndexValidate()
        {
            //无
        }

        public void PassProcessValidation()
        {
            //无
        }

    }
}
