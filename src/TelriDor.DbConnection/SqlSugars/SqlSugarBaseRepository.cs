/*
 * Generic repository base exposing a database context property that derived classes can set.
 */
using System.Linq.Expressions;

namespace TelriDor.DbConnection.SqlSugars
{
    public class SqlSugarBaseRepository<TEntity> where TEntity : class, new()
    {
        public IDbContext SqlSugarContext { get; protected set; }
        public SqlSugarBaseRepository(IDbContext dbContext)
        {
        }
    }
}
