/*
 * Runs the validation steps for a money-change bill, using the database context and bill given at
 * construction. ProcessValidation calls the index, detail, end-of-bill and before-save checks in
 * that order, and PassProcessValidation is a separate entry point. The domain service builds a
 * fresh instance for each save and calls ProcessValidation before writing anything.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Validation
{
    using DbConnection;
    using Domain;
    using Common;
    using Validation;
    using Core.Common.Validation;

    /// <summary>
    /// MoneyChangeBillDomainValidator
    /// </summary>
    public class MoneyChangeBillDomainValidator : IMoneyChangeBillDomainValidator
    {
        /// <summary>
        /// IDbContext
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// MoneyChangeBillEntity
        /// </summary>
        protected Domain.MoneyChangeBillEntity MoneyChangeBillEntity { get; set; }

        /// <summary>
        /// Validator
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }


        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbContext">IDbContext</param>
        /// <param name="moneyChangeBillEntity">MoneyChangeBillEntity</param>
        public MoneyChangeBillDomainValidator(IDbContext dbContext, Domain.MoneyChangeBillEntity moneyChangeBillEntity)
        {
            // The context and bill are kept so the check methods can use them.
            IDbContext = dbContext;
            MoneyChangeBillEntity = moneyChangeBillEntity;
            // The shared CommonDomainValidator is built over the same context that the saving
            // service uses.
            ValidatorUtil = new CommonDomainValidator(dbContext);

        }

        /// <summary>
        /// ProcessValidation
        /// </summary>
        /// <param name="IsCruxDataModify">IsCruxDataModify</param>
        /// <param name="IsPreSaveCheck">IsPreSaveCheck</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The key-data flag goes to the index and detail checks. The detail check always gets
            // false as its pre-save flag, and the end check always gets true for both flags,
            // whatever the caller passed.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            // The before-save index check runs last, after the index, detail and end checks.
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// CheckBillIndex
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
        }

        /// <summary>
        /// CheckBillDetails
        /// </summary>
        /// <param name="IsCruxDataModify">IsCruxDataModify</param>
        /// <param name="IsPreSaveCheck">IsPreSaveCheck</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        /// <summary>
        /// CheckBillEnd
        /// </summary>
        /// <param name="IsCruxDataModify">IsCruxDataModify</param>
        /// <param name="IsPreSaveCheck">IsPreSaveCheck</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }



        /// <summary>
        /// BeforeSaveIndexValidate
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// PassProcessValidation
        /// </summary>
        public void PassProcessValidation()
        {
        }
    }
}
