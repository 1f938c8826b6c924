/*
 * Maintains bank accounts through stored procedures called with the context DbHelper. Delete loops
 * over IDs. Insert and update share one add-or-edit procedure, told apart by @Type (1 for insert,
 * 3 for update). Cancellation checks its dates and then calls a close procedure. Delete, insert
 * and update run in a transaction that is rolled back on any exception before it is rethrown;
 * every method returns 1 on success.
 */
using System;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Services;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    public class BankAccountService : IBankAccountService
    {
        #region 删除部分

        /// <summary>
        /// 删除指定Id对象的信息。
        /// </summary>
        /// <param name="deletion">需要删除的数据</param>
        /// <returns>成功：返回1.</returns>
        public int Delete(BankAccountDeletionDto deletion)
        {
            // Each method takes its own helper, which is disposed when the using block ends.
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();

                    // All IDs are deleted in one transaction, so a failure on any ID undoes the
                    // earlier deletions. An empty list commits nothing and still returns 1.
                    foreach (var id in deletion.DeletedIds)
                    {
                        // @Id is added again before every procedure call.
                        dbHelper.AddParameter("@Id", id);
                        dbHelper.ExecuteNonQueryProcedure("Gp_DeletedTe_BankAccount");
                    }

                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception ex)
                {
                    // Rolls back only if a transaction actually began, since BeginTransaction may
                    // be the call that threw.
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw ex;
                }
            }
        }

        #endregion 删除部分

        #region 插入部分

        public int Insert(BankAccountCreationDto creation)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();

                    // Insert sends Id -1 with Type 1, where Update sends the real Id with Type 3;
                    // the same procedure serves both.
                    dbHelper.AddParameter("@Id", -1);
                    dbHelper.AddParameter("@UserCode", creation.UserCode);
                    dbHelper.AddParameter("@FullName", creation.FullName);
                    dbHelper.AddParameter("@AccountNumber", creation.AccountNumber);
                    dbHelper.AddParameter("@SID", creation.Sid);
                    dbHelper.AddParameter("@BankId", creation.BankId);
                    dbHelper.AddParameter("@AFID", creation.AfId);
                    dbHelper.AddParameter("@CreateDate", creation.CreateDate);
                    // A null comment is sent as an empty string.
                    dbHelper.AddParameter("@Comment", creation.Comment ?? string.Empty);
                    dbHelper.AddParameter("@Type", 1);
                    // The procedure's return value is not read; the 1 returned below is the only
                    // success signal.
                    dbHelper.ExecuteReturnValueProcedure("Gp_AddOrEditTe_BankAccount");
                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception exc)
                {
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw exc;
                }
            }
        }

        #endregion 插入部分

        #region 更新部分

        /// <summary>
        /// 更新指定Id对象的信息。
        /// </summary>
        /// <param name="modifyCation">需要更新的信息</param>
        /// <returns>成功：返回1.</returns>
        public int Update(BankAccountModifyCationDto modifyCation)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();

                    dbHelper.AddParameter("@Id", modifyCation.Id);
                    dbHelper.AddParameter("@UserCode", modifyCation.UserCode);
                    dbHelper.AddParameter("@FullName", modifyCation.FullName);
                    dbHelper.AddParameter("@AccountNumber", modifyCation.AccountNumber);
                    dbHelper.AddParameter("@SID", modifyCation.Sid);
                    dbHelper.AddParameter("@BankId", modifyCation.BankId);
                    dbHelper.AddParameter("@AFID", modifyCation.AfId);
                    dbHelper.AddParameter("@CreateDate", modifyCation.CreateDate);
                    dbHelper.AddParameter("@Comment", modifyCation.Comment ?? string.Empty);
                    dbHelper.AddParameter("@Type", 3);
                    dbHelper.ExecuteReturnValueProcedure("Gp_AddOrEditTe_BankAccount");
                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception exc)
                {
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw exc;
                }
            }
        }

        /// <summary>
        /// 注销指定Id的银行账户。
        /// </summary>
        /// <param name="cancellation">需要注销的信息</param>
        /// <returns>成功：返回1.</returns>
        public int Canceled(BankAccountCancellationDto cancellation)
        {
            // The dates are checked before any database work. Equal dates pass, so closing on the
            // opening day is allowed; a destroy date one day earlier throws.
            if (cancellation.DestroyDate < cancellation.CreateDate)
            {
                throw new System.Exception("银行销户日期必须大于或者等于开户日期!!");
            }

            // No explicit transaction is started here; the whole cancellation is one procedure
            // call.
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.AddParameter("@ID", cancellation.Id);
                    dbHelper.AddParameter("@DestroyDate", cancellation.DestroyDate);
                    // A null reason is sent as an empty string.
                    dbHelper.AddParameter("@DestroyReson", cancellation.DestroyReson ?? string.Empty);
                    dbHelper.ExecuteNonQueryProcedure("Gp_UpdateTe_BankAccount_Closed");

                    return 1;
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
        }

        #endregion 更新部分
    }
}
