/*
 * Declares bank account insert, update, delete and cancel operations, each taking its own DTO and
 * returning an int.
 */
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    public interface IBankAccountService
    {
        int Insert(BankAccountCreationDto creation);
        int Update(BankAccountModifyCationDto modifyCation);
        int Delete(BankAccountDeletionDto deletion);
        int Canceled(BankAccountCancellationDto cancel);
    }
}
