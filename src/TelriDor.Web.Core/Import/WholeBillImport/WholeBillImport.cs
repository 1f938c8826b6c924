/*
 * Abstract base for one kind of whole-bill import. Initialize stores the database context and then
 * runs an optional callback on the instance, which is where a caller sets Configuration. Verify
 * returns per-row results, and SaveExcelData receives the same data together with those results.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.WholeBillImport
{
    public abstract class WholeBillImport : IWholeBillImport
    {
        public IWholeBillImportConfiguration Configuration { get; set; }
       

        public virtual ResultOutput DataTableToBilInfo(System.Data.DataTable dt)
        {
            // Returns null unless a subclass overrides it.
            return null;
        }
        protected IDbContext dbContext { get; set; }

        public virtual void Initialize(IDbContext dbContext, Action<IWholeBillImport> action)
        {
            this.dbContext = dbContext;
            if (action != null)
            {
                action(this);
            }
        }

        public abstract List<ResultData> Verify(object data);

        public abstract void SaveExcelData(object data, List<ResultData> resultList);
    }
}
