/*
 * Hands out list-table managers for bill grids. Each manager is resolved from the IoC container by
 * the requested concrete type and bound to the caller's database context before it is returned.
 * The session is resolved once in the constructor and kept for the factory's lifetime.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.ListTable;

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// 过账单工厂
    /// </summary>
    public class PassVchFactory : IPassVchFactory, IPerThreadDependency
    {   /// <summary>
        /// 会话
        /// </summary>
        public ITelriDorSession Session
        {
            get;
            private set;
        }

        /// <summary>
        /// 提供者解析
        /// </summary>
        protected IocManager Ioc
        {
            get;
            set;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public PassVchFactory(IocManager ioc)
        {
            this.Ioc = ioc;
            this.Session = Ioc.Resolve<ITelriDorSession>();
        }

        /// <summary>
        /// 单据列表，前端GridList表格使用
        /// 专用于TransientDependency对象创建，解决重入问题
        /// </summary>
        public IListTableManager CreateListTable<TService>(IDbContext db) where TService : IListTableManager
        {
            // The lookup uses typeof(TService) rather than only the interface, so the caller
            // chooses the implementation; Initialize must run before the manager is used.
            var @object = Ioc.Resolve<IListTableManager>(typeof(TService));
            @object.Initialize(db);
            return @object;
        }
    }
}
