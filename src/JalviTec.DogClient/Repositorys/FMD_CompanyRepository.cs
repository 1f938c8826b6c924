/*
 * Reads and updates rows of the company table through SqlSugar. The two update methods write only
 * the user count, allowed accounts and the two expiry dates of the passed entity. They differ only
 * in which columns pick the row to update.
 */
using System.Linq.Expressions;
using JalviTec.DogClient.Entitys;
using SqlSugar;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Repositorys
{
    internal class FMD_CompanyRepository : BaseRepository<FMD_CompanyEntity>
    {
        public FMD_CompanyRepository(ISqlSugarClient context):base(context)
        {
        }

        public FMD_CompanyEntity? Query(long companyID)
        {
             // Returns the first row whose Id matches, or null when none does.
             return GetFirst(exp=>exp.Id== companyID);
        }

        public void UpdateLinceseInfoWithID(FMD_CompanyEntity companyEntity)
        {
            // Only the four listed columns are written, and the row is matched by its Id; every
            // other field of companyEntity is ignored.
            this.AsUpdateable(companyEntity)
                .UpdateColumns(it => new
                {
                    it.UserCount, 
                    it.AllowAccount,
                    it.ServerExpireDate,
                    it.ExpireDate
                })
                .WhereColumns(it => new { it.Id })
                .ExecuteCommand();
        }

        public void UpdateLinceseInfoWithYun(FMD_CompanyEntity companyEntity)
        {
            // Rows are matched on the YunCID and YunServerID pair, so every row carrying that pair
            // receives the same values.
            this.AsUpdateable(companyEntity)
                .UpdateColumns(it => new
                {
                    it.UserCount,
                    it.AllowAccount,
                    it.ServerExpireDate,
                    it.ExpireDate
                })
                .WhereColumns(it => new {
                it.YunCID,
                    it.YunServerID
                })
                .ExecuteCommand();
            
        }

        /// <summary>
        /// Runs on the client passed in rather than this repository's Db, so it can count accounts
        /// in another database. Its filter matches
        /// FMD_AccountListRepository.GetActivedAccountCount.
        /// </summary>
        public int GetActivedAccountCount(ISqlSugarClient client,long companyID)
        {
            var querySql = @$" SELECT COUNT(1)  as rcount 
                            FROM dbo.FMD_AccountList WHERE companyID=@companyID AND Actived = 1 AND IsDeleted = 0";
            return client.Ado.SqlQuerySingle<int>(querySql,new SugarParameter("@companyID",companyID));
        }
    }
}
