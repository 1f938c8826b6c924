/*
 * Registers the SQL Server connection services (connection group, connection-string provider, and
 * SqlDbContextFactory as IDbContextFactory) on the application's IoC manager, then returns the
 * builder so calls can chain.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Application;

namespace TelriDor.Web.Core.Connection
{
    public static class ApplicationBuilderSqlConnectionExtension
    {
        public static IApplicationBuilder UseSqlServer(this IApplicationBuilder app)
        {
            app.IocManager.Register<IConnectionGroup, ConnectionGroup>();
            app.IocManager.Register<IConnectionStringProvider, ConnectionStringProvider>();
            app.IocManager.Register<IDbContextFactory, SqlDbContextFactory>();
            return app;
        }
    }
}
