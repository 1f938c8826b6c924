/*
 * Stores and clears per-page field/value records in Sys_LoadBillRecord, keyed by the session's
 * EID, PageID and OriginPageID. SaveData replaces the whole record set for that key inside one
 * transaction: it deletes the old rows and then inserts the new ones. Delete removes the set in
 * the same way. Both reject an empty PageID before they touch the database.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillLoadRecord;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BillLoadRecord
{
    /// <summary>
    /// Request payload: the page pair identifies the record set, and DataSource carries the
    /// field/value pairs to store.
    /// </summary>
    [Serializable]
    public class BillLoadRecordDto
    {
        public string PageID { get; set; }

        public string OriginPageID { get; set; }

        public IList<BillLoadRecordDetailsDto> DataSource { get; set; }
    }

    [Serializable]
    public class BillLoadRecordDetailsDto
    {
        public string DataField { get; set; }

        public string DataValue { get; set; }

    }
}
namespace TelriDor.Web.CommonModules.BillLoadRecord
{
    /// <summary>
    /// Web service endpoints. Both methods report errors through ResultInfo instead of throwing.
    /// </summary>
    public class BillLoadRecordService : WebService
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = true)]
        public ResultInfo SaveData(BillLoadRecordDto dto)
        {
            ResultInfo result = new ResultInfo();
            // A blank or whitespace PageID stops the call here with an error result, and no
            // transaction is opened.
            if (string.IsNullOrWhiteSpace(dto.PageID))
            {
                result.Error(message: "PageID为必填！");
                return result;
            }
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(String.Empty).Create())
            {
                context.BeginTransaction();
                try
                {
                    var parameters = new SqlDbParameters();
                    var list = new List<LoadBillRecordEntiy>();
                    // Each pair gets a new GUID primary key and the session EID. A null DataSource
                    // throws here inside the try, so the transaction is rolled back and a failure
                    // is returned.
                    foreach (var item in dto.DataSource)
                    {
                        list.Add(new LoadBillRecordEntiy() { ID = Guid.NewGuid().ToString(), EID = SessionManager.EID, PageID = dto.PageID, OriginPageID = dto.OriginPageID, DataField = item.DataField, DataValue = item.DataValue });
                    }
                    // Deleting before inserting makes a save replace the earlier set for this EID
                    // and page pair instead of adding to it. Both statements share the
                    // transaction, so a failed insert also undoes the delete.
                    context.Deleteable<LoadBillRecordEntiy>(context.Transaction).Where(a => a.EID == SessionManager.EID && a.PageID == dto.PageID && a.OriginPageID == dto.OriginPageID).Execute();
                    context.InsertableRange<LoadBillRecordEntiy>(list, context.Transaction).Execute();
                    context.Commit();
                }
                catch (Exception ex)
                {
                    // On any exception the transaction is rolled back and only the exception
                    // message reaches the caller.
                    context.Rollback();
                    result.Failure(message: ex.Message);
                    return result;
                }

            }
            result.Success("");
            return result;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = true)]
        public ResultInfo Delete(BillLoadRecordDto dto)
        {
            ResultInfo result = new ResultInfo();
            if (string.IsNullOrWhiteSpace(dto.PageID))
            {
                result.Error(message: "PageID为必填！");
                return result;
            }
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(String.Empty).Create())
            {
                context.BeginTransaction();
                try
                {
                    var parameters = new SqlDbParameters();
                    // Uses the same EID, PageID and OriginPageID filter as SaveData, so it removes
                    // exactly the set a save would replace.
                    context.Deleteable<LoadBillRecordEntiy>(context.Transaction).Where(a => a.EID == SessionManager.EID && a.PageID == dto.PageID && a.OriginPageID == dto.OriginPageID).Execute();
                    context.Commit();
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    result.Failure(message: ex.Message);
                    return result;
                }

            }
            result.Success("");
            return result;
        }
    }

    /// <summary>
    /// One row per stored field value. ID is the primary key, and EID scopes rows to the session's
    /// operator.
    /// </summary>
    [TableMapper(TableName = "Sys_LoadBillRecord")]
    public class LoadBillRecordEntiy
    {
        /// <summary>
        /// 主键
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true)]
        public string ID { get; set; }

        /// <summary>
        /// EID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// PageID
        /// </summary>
        public string PageID { get; set; }
        /// <summary>
        /// 父级PageID
        /// </summary>
        public string OriginPageID { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string DataField { get; set; }
        /// <summary>
        /// 字段值
        /// </summary>
        public string DataValue { get; set; }


    }
}
