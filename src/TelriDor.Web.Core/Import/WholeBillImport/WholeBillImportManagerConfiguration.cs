/*
 * Carries the settings a whole-bill import manager needs: the operator, the connection string, the
 * name used to resolve the importer, a random ID, a converter and a database context.
 */
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Import.WholeBillImport
{
    public class WholeBillImportManagerConfiguration : IWholeBillImportManagerConfiguration, ITransientDependency
    {
        public int OperatorID { get; set; }

        public string ConnectionString { get; set; }

        public string InstallName { get; set; }

        public string RandomID { get; set; }

        public IWholeBillImportConverter Converter { get; set; }

        public IDbContext dbContext { get; set; }

        public WholeBillImportManagerConfiguration() { }

        public WholeBillImportManagerConfiguration(int operatorID, string connStriong, string installName, string randomID, IDbContext dbContext) : this()
        {
            this.OperatorID = operatorID;
            this.InstallName = installName;
            this.ConnectionString = connStriong;
            this.RandomID = randomID;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Builds a new HashObject on each call, lets the optional callback fill it, and returns
        /// it; with a null callback the result is empty.
        /// </summary>
        public IHashObject Configuration(Action<IHashObject> action)
        {
            IHashObject param = new HashObject();
            if (action != null)
            {
                action(param);
            }
            return param;
        }


    }
}
