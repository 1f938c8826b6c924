/*
 * Finds or creates picture storage tables with room for an upload, keeping
 * Bas_PictureTable.PicCount as the number of pictures each table is reserved for, capped at
 * TableMaxCount. GetTableName first reserves space in one existing table that is not full. It then
 * creates enough new tables for the rest through the GP_GeneratePicTable procedure. Every
 * statement runs in the caller's transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片存储表创建服务
    /// </summary>
    internal class PictureTableCreateService : IPictureTableCreateService
    {
        private readonly IUserIdentifier userIdentifier;
        private readonly IDbContext dbConn;

        public PictureTableCreateService(IUserIdentifier useridentifier, IDbContext conn)
        {
            this.dbConn = conn;
            userIdentifier = useridentifier;
        }
        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="tbName">表名</param>
        /// <returns></returns>
        public PictureTableEntity CreateTable(string tbName, int insertCount)
        {
            PictureTableEntity result = new PictureTableEntity();
            // An empty name returns a new PictureTableEntity without calling the database.
            if (!string.IsNullOrEmpty(tbName))
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@Creater", userIdentifier.UserId);
                    parameters.Add("@TableName", tbName);
                    parameters.Add("@PicCount", insertCount);
                    result = dbConn.QueryFirstOrDefault<PictureTableEntity>("GP_GeneratePicTable", parameters, transaction: dbConn.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return result;
        }

        public List<PictureTableEntity> GetTableName(int uploadCount)
        {
            try
            {
                List<PictureTableEntity> result = new List<PictureTableEntity>();
                int left = 0;
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@piccount", PictureManagerSettings.TableMaxCount);
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT TOP 1 TableId,TableName,PicCount as PictureCount FROM Bas_PictureTable WHERE PicCount<@piccount");
                // TOP 1 has no ORDER BY, so the table used is whichever row under the limit the
                // database returns first.
                PictureTableEntity minTable = dbConn.QueryFirstOrDefault<PictureTableEntity>(sb.ToString(), parameters, transaction: dbConn.Transaction, commandType: CommandType.Text);
                if (minTable != null && minTable.TableId > 0)
                {
                    // left is the part of the upload that does not fit. With TableMaxCount 3000
                    // and a table holding 2500, an upload of 4000 gives left 3500 and the table is
                    // set to 3000; an upload of 300 gives left -200 and the count grows by 300.
                    left = uploadCount - (PictureManagerSettings.TableMaxCount - minTable.PictureCount);
                    parameters = new SqlDbParameters();
                    parameters.Add("@TableId", minTable.TableId);
                    if (left > 0)
                    {
                        parameters.Add("@PicCount", PictureManagerSettings.TableMaxCount);
                        dbConn.Execute("UPDATE Bas_PictureTable SET PicCount=@PicCount WHERE TableId=@TableId", parameters, transaction: dbConn.Transaction, commandType: CommandType.Text);
                    }
                    else
                    {
                        parameters.Add("@PicCount", uploadCount);
                        dbConn.Execute("UPDATE Bas_PictureTable SET PicCount=PicCount+@PicCount WHERE TableId=@TableId", parameters, transaction: dbConn.Transaction, commandType: CommandType.Text);
                    }
                    // The entity keeps the PicCount read before the update, which GenerateTableID
                    // needs to work out this table's free space.
                    result.Add(minTable);
                }
                else
                {
                    left = uploadCount;
                }

                if (left > 0)
                {
                    // Continuing the example, a left of 3500 gives two new tables, reserved for
                    // 3000 and then 500.
                    decimal tableCount = Math.Ceiling(left / (decimal)PictureManagerSettings.TableMaxCount);
                    for (int i = 0; i < tableCount; i++)
                    {
                        minTable = CreateTable(PictureManagerSettings.TableDefaultName + "_" + string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now), (left > PictureManagerSettings.TableMaxCount ? PictureManagerSettings.TableMaxCount : left));
                        // A table not returned with a positive TableId is left out, and its share
                        // carries over to the next pass, while the number of passes stays fixed by
                        // tableCount.
                        if (minTable.TableId > 0)
                        {
                            left -= (left > PictureManagerSettings.TableMaxCount ? PictureManagerSettings.TableMaxCount : left);
                            result.Add(minTable);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
