/*
 * Writes bank records through stored procedures on the request's context DbHelper. Insert and
 * Update share one add-or-edit procedure and tell it apart by the @Id and @Type values they send.
 * Delete calls the delete procedure once for each id. Every method does its work inside a
 * transaction and returns 1 after committing; on any exception it rolls back if a transaction was
 * started and rethrows, so callers only ever see 1 or an exception.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Bank.Dtos;
using TelriDor.Web.BasicConfigModules;
using System;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Bank.Services
{
    /// <summary>
    /// 银行档案service
    /// </summary>
    public class BankService : IBankService
    {
        #region  删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns>成功返回1</returns>
        public int Delete(BankDeletionDto dto)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();

                    // All ids are deleted in one transaction, so a failure on the third of five
                    // ids rolls back the first two as well. An empty list commits without calling
                    // the procedure and still returns 1, and a null list throws inside the try and
                    // is rethrown.
                    foreach (var id in dto.DeletedIds)
                    {
                        dbHelper.AddParameter("@Id", id);

                dbHelper.ExecuteNonQueryProcedure("Gp_DeletedTe_Bank");
                       
                    }
                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception ex)
                {
                    // BeginTransaction itself may be the call that failed, so a rollback is only
                    // attempted once a transaction is known to exist.
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw ex;
                }
            }
        }

        #endregion

        #region  插入数据

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <returns>成功返回1</returns>
        public int Insert(BankCreationDto dto)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();
                    // An @Id of -1 together with @Type 1 asks the shared procedure for an insert.
                    dbHelper.AddParameter("@Id", -1);
                    dbHelper.AddParameter("@UserCode",dto.UserCode);
                    dbHelper.AddParameter("@FullName", dto.FullName);
                    // The optional fields go through AsEmptyIfNull, while UserCode and FullName
                    // are passed exactly as received.
                    dbHelper.AddParameter("@Address",  dto.Address.AsEmptyIfNull());
                    dbHelper.AddParameter("@PhoneNum", dto.PhoneNum.AsEmptyIfNull());
                    dbHelper.AddParameter("@ContactMan",dto.ContactMan.AsEmptyIfNull());
                    dbHelper.AddParameter("@Comment", dto.Comment.AsEmptyIfNull());
                    dbHelper.AddParameter("@Type",1);

                   dbHelper.ExecuteNonQueryProcedure("Gp_AddOrEditTe_Bank");
                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception ex)
                {
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw ex;
                }
            }
        }

        #endregion

        #region 更新数据

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns>成功返回1</returns>
        public int Update(BankModifycationDto dto)
        {
            using (var dbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    dbHelper.BeginTransaction();

                    // The real id with @Type 3 selects the edit branch of the same procedure that
                    // Insert uses.
                    dbHelper.AddParameter("@Id", dto.Id);
                    dbHelper.AddParameter("@UserCode", dto.UserCode);
                    dbHelper.AddParameter("@FullName", dto.FullName);
                    dbHelper.AddParameter("@Address", dto.Address.AsEmptyIfNull());
                    dbHelper.AddParameter("@PhoneNum", dto.PhoneNum.AsEmptyIfNull());
                    dbHelper.AddParameter("@ContactMan",dto.ContactMan.AsEmptyIfNull());
                    dbHelper.AddParameter("@Comment",dto.Comment.AsEmptyIfNull());
                    dbHelper.AddParameter("@Type",3);

                    dbHelper.ExecuteNonQueryProcedure("Gp_AddOrEditTe_Bank");
                    dbHelper.CommitTransaction();

                    return 1;
                }
                catch (Exception ex)
                {
                    if (dbHelper.HasBegunTransaction)
                    {
                        dbHelper.RollbackTransaction();
                    }

                    throw ex;
                }
            }
        }

        #endregion




    }
}
