/*
 * Carries an IDbContext and, in the generic form, a typed entity plus an integer EID; the
 * one-argument constructor supplies default(TEntity) and EID 0. Only subclasses can replace
 * dbContext after construction.
 */
namespace TelriDor.DbConnection
{
    public class DomainEntityContext
    {
        public DomainEntityContext(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }
        public IDbContext dbContext { get; protected set; }
    }


    public class DomainEntityContext<TEntity> : DomainEntityContext where TEntity : IEntity
    {
        public DomainEntityContext(IDbContext dbConn)
            : this(dbConn, default(TEntity))
        {
        }

        public DomainEntityContext(IDbContext dbConn, TEntity entity, int EID = 0)
            : base(dbConn)
        {
            this.Entity = entity;
            this.EID = EID;
        }

        public TEntity Entity { get; set; }

        public int EID { get; set; }
    }

}
