/*
 * Declares the bank account write operations (delete, insert, update and cancel), each taking its
 * own DTO and returning an int.
 */
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;


namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Services
{
    public interface IBankAccountService
    {
        int Delete(BankAccountDeletionDto deletion);

        int Insert(BankAccountCreationDto creation);

        int Update(BankAccountModifyCationDto modifyCation);

        int Canceled(BankAccountCancellationDto cancellation);
    }
}
