/*
 * Writes item types and items through stored procedures or direct SQL, using a DbHelper from
 * DbHelper.GetContextDbHelper that each method disposes through using. Every method keeps the same
 * order: begin a transaction, add parameters where needed, run the statement, commit only while a
 * transaction is active, then report the result. The catch mirrors this with a rollback. The
 * result type differs by method: bool for type writes and the batch insert, a message string for
 * single-item writes (empty on success), and a count for item deletion. Dto string fields pass
 * through AsEmptyIfNull before being sent.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services
{
    /// <summary>
    /// Each write runs in its own transaction; on failure it rolls back, logs the exception and
    /// reports failure instead of throwing.
    /// </summary>
    public class PtypeItemService : IPtypeItemService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool InsertPtypeItemType(PtypeItemTypeDto dto)
        {
            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();
                    sqlDbHelper.AddParameter("@fullname", dto.FullName.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@comment", dto.Comment.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@iscombined", dto.IsCombined);
                    // The list pages read ReferenceItemTypeID as type ids separated by 'я',
                    // replacing 'я' with commas before splitting.
                    sqlDbHelper.AddParameter("@referenceitemtypeid", dto.ReferenceItemTypeID.AsEmptyIfNull());
                    sqlDbHelper.ExecuteNonQueryProcedure("Gp_InsertPtypeItemType");

                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    // True only means Gp_InsertPtypeItemType did not throw; the number of affected
                    // rows is not checked.
                    return true;
                }
                catch (Exception ex)
                {
                    // The check covers a failure that happened before a transaction began, when
                    // there is nothing to roll back.
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    // The exception is logged and swallowed, so the caller only sees false.
                    return false;
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="itemtypeid"></param>
        /// <returns></returns>
        public bool DeletePtypeItemType(int itemtypeid)
        {
            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();
                    
                    // itemtypeid is an int, so the formatted statement holds only a number. This
                    // statement touches only Bas_PType_ItemType.
                    var sql = string.Format("DELETE FROM Bas_PType_ItemType WHERE ItemTypeID={0}", itemtypeid);

                    sqlDbHelper.ExecuteNonQuerySQL(sql);

                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    // Returned even when no row had that id.
                    return true;
                }
                catch (Exception ex)
                {
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public int DeletePtypeItem(string itemid)
        {
            // Number of ids in the 'я' separated list. An empty string still counts as 1, because
            // Split returns one element.
            var count = itemid.Split('я').Count();
            // A null itemid makes the Split above throw before this try, so that exception is
            // neither logged nor turned into a count.
            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();
                    sqlDbHelper.AddParameter("@itemid", itemid.AsEmptyIfNull());
                    // Worked example: itemid "12я15я18" gives count 3. If GP_DelItemIds returns 3
                    // the method returns 0, and if it returns 1 the method returns 2.
                    var num = sqlDbHelper.ExecuteReturnValueProcedure("GP_DelItemIds");
                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    // The return value is count minus the procedure's return value, so it depends
                    // on what GP_DelItemIds returns. On an exception every id is reported.
                    return count - num;
                }
                catch (Exception ex)
                {
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    return count;
                }
            }
        }

        /// <summary>
        /// 新增物品
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string InsertPtypeItem(PtypeItemDto dto)
        {
            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();
                    sqlDbHelper.AddParameter("@itemtypeid", dto.ItemTypeId);
                    sqlDbHelper.AddParameter("@fullname", dto.FullName.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@usercode", dto.UserCode.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@iscombined", dto.IsCombined);
                    // ItemListPagerDataSource splits the stored ReferenceItemID on commas to look
                    // up item names for combined rows.
                    sqlDbHelper.AddParameter("@referenceitemid", dto.ReferenceItemID.AsEmptyIfNull());
                    sqlDbHelper.ExecuteNonQueryProcedure("Gp_InsertPtypeItem");

                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    // An empty string means success; otherwise the exception message goes back to
                    // the caller.
                    return "";
                }
                catch (Exception ex)
                {
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    // Callers tell success from failure by the empty string, so a non-empty
                    // message is both the failure signal and its text.
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 更新物品
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string UpdatePtypeItem(PtypeItemDto dto)
        {
            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();
                    // Only ItemId, FullName, UserCode and ReferenceItemID are sent; the dto's
                    // ItemTypeId and IsCombined are not passed to Gp_UpdatePtypeItem.
                    sqlDbHelper.AddParameter("@itemid", dto.ItemId);
                    sqlDbHelper.AddParameter("@fullname", dto.FullName.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@usercode", dto.UserCode.AsEmptyIfNull());
                    sqlDbHelper.AddParameter("@referenceitemid", dto.ReferenceItemID.AsEmptyIfNull());
                    sqlDbHelper.ExecuteNonQueryProcedure("Gp_UpdatePtypeItem");

                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    return "";
                }
                catch (Exception ex)
                {
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Sends all rows to the procedure in one call as a table parameter. The column names and
        /// their order must match what Gp_InsertPtypeItemDT expects.
        /// </summary>
        public bool InsertPtypeCombinedItem(List<PtypeItemDto> dtos)
        {
            string[] typeArr = new[] { "ItemTypeID", "IsCombined", "FullName", "UserCode", "ReferenceItemID"};
            DataTable details = new DataTable();
            foreach (var type in typeArr)
            {
                // Columns are untyped, so every value is stored as a string.
                details.Columns.Add(type);
            }
            // An empty list still opens a transaction and calls the procedure with a table of zero
            // rows.
            foreach (var dto in dtos)
            {
                DataRow dr = details.NewRow();
                dr["ItemTypeID"] = dto.ItemTypeId;
                // IsCombined is copied per row, so one batch can mix combined and plain items.
                dr["IsCombined"] = dto.IsCombined;
                dr["FullName"] = dto.FullName.AsEmptyIfNull();
                dr["UserCode"] = dto.UserCode.AsEmptyIfNull();
                dr["ReferenceItemID"] = dto.ReferenceItemID.AsEmptyIfNull();
                details.Rows.Add(dr);
            }

            using (DbHelper sqlDbHelper = DbHelper.GetContextDbHelper())
            {
                try
                {
                    //*********开启事物*********
                    sqlDbHelper.BeginTransaction();

                    // The whole batch goes in one procedure call, so success or failure is
                    // reported once for all rows, never per row.
                    sqlDbHelper.AddParameter("@details", details);
                    sqlDbHelper.ExecuteNonQueryProcedure("Gp_InsertPtypeItemDT");

                    //保存事物
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.CommitTransaction();

                    return true;
                }
                catch (Exception ex)
                {
                    if (sqlDbHelper.HasBegunTransaction)
                        sqlDbHelper.RollbackTransaction();
                    LogWrite.Exception(ex);
                    return false;
                }
            }
        }
    }
}
