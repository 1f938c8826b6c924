/*
 * Lists column configuration modules for a BOM-type picker, optionally narrowed by a name filter.
 * The controller hands a ChooseBomTypeDataProvider built from the page parameters to the page. The
 * provider runs the query into a DataTable whenever it is asked for data.
 */
using System;
using System.Linq;
using TelriDor;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ChooseBomTypeSelector : ParamsPagerController<ChooseBomTypePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["BomTypelist"] = new ChooseBomTypeDataProvider(base.pageParams);
        }
    }

    [Serializable]
    public class ChooseBomTypeDataProvider : MemoryDataProviderBase<ChooseBomTypePageParams>
    {
        public ChooseBomTypeDataProvider(ChooseBomTypePageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false) { }

        /// <summary>
        /// Only rows for bill types 800100 and 800200 with DetailPart 0 are returned. A non-empty
        /// Filter adds a parameterized substring match; for example, Filter ab becomes the pattern
        /// %ab%.
        /// </summary>
        protected override DataTable Query()
        {
            string strsql = string.Format(@"select ConfigModuleID, billtype, ConfigModuleName as billtypename 
                                                from Sys_Column_ConfigMoudle
                                                where  billtype in (800100,800200) AND DetailPart=0 ");
            SqlDbParameters param = new SqlDbParameters();
            if (!string.IsNullOrEmpty(this.queryParams.Filter))
            {
                strsql += " and ConfigModuleName like @Filter ";
                param.Add("@Filter", "%" + this.queryParams.Filter + "%");
            }
            using (IDbContext db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable(strsql, param);
            }
        }

        /// <summary>
        /// Only Filter is copied into the existing query parameters, so it is the single field that
        /// changes the result.
        /// </summary>
        public override void SetQueryParams(ChooseBomTypePageParams argumnet)
        {
            this.queryParams.Filter = argumnet.Filter;
        }
    }

    [Serializable]
    public class ChooseBomTypePageParams : PageBaseParams
    {
        public string Filter { get; set; }
        public string BillTypes { get; set; }
    }
}
