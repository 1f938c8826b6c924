using TelriDor.DbConnection;

namespace TelriDor.Data
{
    /// <summary>
    /// IoC names of components
    /// </summary>
    public static class IocComponentName
    {
        /// <summary>
        /// the ERP database's IDbContextFactory, registered without a name
        /// </summary>
        public const string MainFactory = Constant.ERP;

        /// <summary>
        /// the ILogger, registered without a name
        /// </summary>
        public const string LoggerComponent = "";
    }
}
