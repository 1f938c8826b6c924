/*
 * Writes picture rows into dbo.Bas_Picture and reads them back by folder, running every statement
 * in the transaction held by the injected IDbContext. Save inserts pictures one at a time, so each
 * one costs a round trip and gets its own identity value. Nothing here commits or rolls back the
 * transaction, so the caller decides when those inserts become permanent.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片资料：the Bas_Picture rows of the pictures, written in the connection's transaction.
    /// </summary>
    internal class PictureDomainService : IPictureDomainService
    {
        private readonly IDbContext dbConn;

        public PictureDomainService(IDbContext conn)
        {
            this.dbConn = conn;
        }

        /// <summary>
        /// Inserts one row a picture and gives the pictures back with the PicID each got.
        /// </summary>
        public ResultOutput<List<PictureEntity>> Save(IList<PictureEntity> entity)
        {
            var output = new ResultOutput<List<PictureEntity>> { ResultData = new List<PictureEntity>() };
            // The server's GETDATE() sets UpTime and UpBasID is always 0, and the trailing SELECT
            // returns the new identity as a bigint so that ExecuteScalar reads it in the same
            // call.
            const string sql = "INSERT INTO dbo.Bas_Picture([Name],[FileName],FilePath,ImgType,[Length],FolderID,UpTime,Comment,StorageType,TableID,UpBasID) " +
                               "VALUES (@Name,@FileName,@FilePath,@ImgType,@Length,@FolderID,GETDATE(),@Comment,@StorageType,@TableID,0); SELECT CAST(SCOPE_IDENTITY() AS BIGINT);";
            // An empty list makes no database call and returns an empty ResultData.
            foreach (var item in entity)
            {
                var parameters = new SqlDbParameters();
                // Null strings are bound as empty strings, so these text columns never get NULL
                // from this method.
                parameters.Add("@Name", item.Name ?? "");
                parameters.Add("@FileName", item.FileName ?? "");
                parameters.Add("@FilePath", item.FilePath ?? "");
                parameters.Add("@ImgType", item.ImgType ?? "");
                parameters.Add("@Length", item.Length);
                parameters.Add("@FolderID", item.FolderID);
                parameters.Add("@Comment", item.Comment ?? "");
                parameters.Add("@StorageType", (int)item.StorageType);
                parameters.Add("@TableID", item.TableID);
                // PicID is written onto the caller's own object, so the returned list holds the
                // same instances that were passed in, now carrying their ids.
                item.PicID = dbConn.ExecuteScalar<long>(sql, parameters, transaction: dbConn.Transaction);
                output.ResultData.Add(item);
            }
            return output;
        }

        /// <summary>
        /// Returns every column of every picture in the folder, and a folder with no pictures gives
        /// an empty table.
        /// </summary>
        public DataTable GetPictures(int FolderID)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@FolderID", FolderID);
            return dbConn.QueryDataTable("SELECT * FROM Bas_Picture WHERE FolderID=@FolderID", parameters, dbConn.Transaction);
        }
    }
}
