/*
 * Counts the accounts listed in FMD_AccountList for one company, leaving out deleted rows.
 * GetAccountCount returns total, active and inactive counts in one raw query, while
 * GetActivedAccountCount returns only the active count.
 */
using SqlSugar;
using System;
using System.Linq;
using System.Linq.Expressions;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Repositorys;

internal class FMD_AccountListRepository : BaseRepository<FMD_AccountListEntity>
{
    internal FMD_AccountListRepository(ISqlSugarClient context) : base(context)
    {
    }

    internal AccountSummary GetAccountCount(long companyID)
    {
        try
        {
            string sql = $@"SELECT 
                                COUNT(*) AS sumCount,
                                SUM(CASE WHEN Actived = 1 THEN 1 ELSE 0 END) AS activeCount,  -- 激活账套的总数量
                                SUM(CASE WHEN Actived = 0 THEN 1 ELSE 0 END) AS InactiveCount  --未激活账套的总和 
                            FROM FMD_AccountList
                            WHERE companyID=@companyID AND IsDeleted = 0";
            // An aggregate with no GROUP BY returns one row even when the company has no accounts.
            // The fallback and the catch both give an empty AccountSummary, so errors are logged
            // but never thrown.
            return Db.Ado.SqlQuery<AccountSummary>(sql, new SugarParameter( "@companyID",companyID)).FirstOrDefault() ?? new AccountSummary();
        }
        catch (Exception ex)
        {
            LogFactory.Instance.Error("狗：获取账套数量失败(GetAccountCount)", ex);
        }
        return new AccountSummary();
    }


    public int GetActivedAccountCount(long companyID)
    {
        // Applies the same filter as the activeCount column above, built through the query builder
        // instead of SQL.
        return Db.Queryable<FMD_AccountListEntity>()
            .Where(x => x.CompanyID == companyID)
            .Where(x => x.Actived == 1)
            .Where(x => x.ISDeleted == 0)
            .Count();
    }
}
