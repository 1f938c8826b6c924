/*
 * Base for these repositories: hands the SqlSugar client to SimpleClient and keeps it as Db for
 * raw SQL and queries.
 */
using SqlSugar;
using System.Linq.Expressions;

namespace JalviTec.DogClient.Repositorys
{
    public abstract class BaseRepository<T> : SimpleClient<T> where T : class, new()
    {
        protected ISqlSugarClient Db { get; set; }

        public BaseRepository(ISqlSugarClient context) : base(context)
        {
            Db = context;
        }
    }
}
