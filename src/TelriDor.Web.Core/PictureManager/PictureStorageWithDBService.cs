/*
 * Writes picture bytes into storage tables by packing every entity into one DataTable of ID,
 * PicID, Pic and TableID, then passing it to the Gp_InsertPictureDT procedure in a single call. It
 * runs on the caller's connection and transaction, so the caller owns commit and rollback. It
 * returns the procedure's result set as PictureStorageResult objects.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片存储到数据库服务
    /// </summary>
    internal class PictureStorageWithDBService : IPictureStorageService
    {
        /// <summary>
        /// 默认表名
        /// </summary>
        private const string defaultTableName = "Dynamic_PictureWithDB";

        private readonly IDbContext dbConn;

        public PictureStorageWithDBService(IDbContext conn)
        {
            this.dbConn = conn;
        }

        /// <summary>
        /// 图片保存
        /// </summary>
        /// <typeparam name="T">文件保存实体</typeparam>
        /// <param name="entity">文件保存实体集</param>
        /// <returns></returns>
        public ResultOutput<List<PictureStorageResult>> Save<T>(IList<T> entity) where T : PictureEntity
        {
            try
            {
                var outs = new ResultOutput<List<PictureStorageResult>>();
                string[] dt = new string[] { "ID", "PicID", "Pic", "TableID" };
                System.Data.DataTable dtable = new System.Data.DataTable();
                foreach (var item in dt)
                {
                    dtable.Columns.Add(item);
                }
                // Pic's type is changed to byte[] before any row is added, since a column's
                // DataType can no longer change once it holds data; the other columns stay
                // strings.
                foreach (DataColumn column in dtable.Columns)
                {
                    if (column.ColumnName == "Pic")
                        column.DataType = typeof(byte[]);
                }
                int i = 0;
                foreach (T entity_item in entity)
                {
                    DataRow row = dtable.NewRow();
                    // ID is just the row's position within this call: 0, 1, 2 and so on.
                    row["ID"] = i++;
                    var buffer = new byte[entity_item.Pic.Length];
                    // Reads from the stream's start until all Length bytes are in the buffer.
                    entity_item.Pic.Position = 0;
                    int read = 0, n;
                    while (read < buffer.Length && (n = entity_item.Pic.Read(buffer, read, buffer.Length - read)) > 0)
                        read += n;
                    // A stream shorter than its Length throws here, which aborts the whole batch
                    // instead of storing a truncated picture; the stream must also be seekable,
                    // because Position is reset.
                    if (read < buffer.Length)
                        throw new EndOfStreamException();
                    row["PicID"] = entity_item.PicID;
                    row["Pic"] = buffer;
                    row["TableID"] = entity_item.TableID;
                    dtable.Rows.Add(row);
                }
                var parameters = new SqlDbParameters();
                parameters.Add("@pictures", dtable);
                var dts = dbConn.ExecuteProcedureEx(
                    sql: "Gp_InsertPictureDT",
                    param: parameters,
                    dbTransaction: dbConn.Transaction,
                    timeout: null,
                    mandType: CommandType.StoredProcedure);
                // A single result set is turned into typed results by serializing it to JSON and
                // reading it back by property name; any other count leaves ResultData null.
                if (dts.Count() == 1)
                {
                    outs.ResultData = JsonConvert.DeserializeObject<List<PictureStorageResult>>(JsonConvert.SerializeObject(dts[0]));
                }

                return outs;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
