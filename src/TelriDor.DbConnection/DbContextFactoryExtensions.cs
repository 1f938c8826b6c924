/*
 * Builds connection strings from ConnectionEntity values and opens module-scoped contexts. The
 * three CreateModuleConn_ helpers turn a module enum member and a component enum member into their
 * names. They funnel into CreateModuleConn, which wraps tenant, module and component in a
 * ModuleConnectionEntity and passes it to the factory.
 */
namespace TelriDor.DbConnection
{
    /// <summary>
    /// IDbContextFatory的截面类
    /// </summary>
    public static class DbContextFactoryExtensions
    {
        /// <summary>
        /// 创建标准DB连接字符串
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string ToConnectionString(this ConnectionEntity entity)
        {
            // A null entity, or a blank server, user name or database name, gives string.Empty;
            // the password is not checked, so an entity with server, user and database but no
            // password still reaches CreateConnectionString.
            if (entity == null)
                return string.Empty;
            if (string.IsNullOrWhiteSpace(entity.DBServer) || string.IsNullOrWhiteSpace(entity.DBUserName) || string.IsNullOrWhiteSpace(entity.DBName))
                return string.Empty;

            return ConnectionUtils.CreateConnectionString(entity);
        }

        /// <summary>
        /// 创建基本构件连接的DBContext
        /// </summary>
        /// <param name="dbFactory"></param>
        /// <param name="tenantId"></param>
        /// <param name="componentName"></param>
        /// <returns></returns>
        public static IDbContext CreateModuleConn_BasicComponents(this IDbContextFactory dbFactory, int tenantId, ComponentInBasicComponents componentName = ComponentInBasicComponents.Default)
        {
            // Enum ToString yields the member name, so with the defaults this asks for module
            // PublicService and component Default; the report helper's default component is All.
            return dbFactory.CreateModuleConn(tenantId, ModulesConn.PublicService.ToString(), componentName.ToString());
        }

        /// <summary>
        /// 创建单据服务连接的DBContext
        /// </summary>
        /// <param name="dbFactory"></param>
        /// <param name="tenantId"></param>
        /// <param name="componentName"></param>
        /// <returns></returns>
        public static IDbContext CreateModuleConn_Bill(this IDbContextFactory dbFactory, int tenantId, ComponentInBill componentName = ComponentInBill.Default)
        {
            return dbFactory.CreateModuleConn(tenantId, ModulesConn.Bill.ToString(), componentName.ToString());
        }

        /// <summary>
        /// 创建报表服务连接的DBContext
        /// </summary>
        /// <param name="dbFactory"></param>
        /// <param name="tenantId"></param>
        /// <param name="componentName"></param>
        /// <returns></returns>
        public static IDbContext CreateModuleConn_Report(this IDbContextFactory dbFactory, int tenantId, ComponentInReport componentName = ComponentInReport.All)
        {
            return dbFactory.CreateModuleConn(tenantId, ModulesConn.Report.ToString(), componentName.ToString());
        }

        /// <summary>
        /// 创建服务器上的指定module构件连接的DbContext
        /// </summary>
        /// <param name="dbFactory"></param>
        /// <param name="tenantId"></param>
        /// <param name="moduleName"></param>
        /// <param name="componentName"></param>
        /// <returns></returns>
        public static IDbContext CreateModuleConn(this IDbContextFactory dbFactory, int tenantId, string moduleName, string componentName)
        {
            // The one-argument call resolves to a different CreateModuleConn that takes the
            // entity, not back to this method.
            ModuleConnectionEntity _conn = new ModuleConnectionEntity(tenantId, moduleName, componentName);
            return dbFactory.CreateModuleConn(_conn);
        }
    }
}
