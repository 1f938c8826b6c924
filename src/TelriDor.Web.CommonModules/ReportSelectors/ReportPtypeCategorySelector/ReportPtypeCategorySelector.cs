/*
 * Builds the product category selector page. Initialize gives the page a tree data provider, the
 * page parameters themselves and a flat filter source, all made from the same pageParams. The
 * filter source loads its rows from the Web_PtypeCategorySelector procedure, using the operator,
 * filter, type id and product id. SetQueryParams replaces its whole parameter object.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Config;
using Galbenia.Web.Script.UI;
using System;
using Galbenia.Web.Script;
using TelriDor;
using Galbenia.Web.Ajax;
using TelriDor.Web.BaseModules;
using Newtonsoft.Json.Linq;
using System.IO;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using Newtonsoft.Json;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeCategorySelector
{
    /// <summary>
    /// Category selector page, offering a tree source and a flat filter source over the same
    /// procedure.
    /// </summary>
    public class ReportPtypeCategorySelector : ParamsPagerController<ReportPtypeCategoryPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Both data sources are built from the same pageParams object when the page is
            // created.
            this.Context["dataSource"] = new PtypeCategorySelectorDataProvider(this.pageParams);
            this.Context["data"] = this.pageParams;
            this.Context["filterSource"] = new PtypeCategoryFilterSource(this.pageParams);
            // The header check box is shown only when multiple selection (IfMult) is allowed.
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
        }

        [Serializable]
        public class PtypeCategoryFilterSource : MemoryDataProviderBase<ReportPtypeCategoryPageParams>
        {
            public PtypeCategoryFilterSource(ReportPtypeCategoryPageParams pageParams)
                : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
            {
                // Storing the page parameters here lets the first Query run without an earlier
                // SetQueryParams call.
                this.queryParams = pageParams;
            }

            /// <summary>
            /// Returns an empty table until parameters are set, as the tree source does.
            /// </summary>
            protected override DataTable Query()
            {
                if (this.queryParams == null)
                    return new DataTable();
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters pars = new SqlDbParameters();

                    pars.Add("@OperatorID", SessionManager.EID);
                    // The filter is passed unchanged, so a null filter reaches the procedure as
                    // null.
                    pars.Add("@Filter", this.queryParams.Filter);
                    pars.Add("@TypeId", this.queryParams.TypeID);
                    pars.Add("@ptypeid", this.queryParams.PtypeID);

                    var dt = dbContext.QueryDataTable("Web_PtypeCategorySelector", pars, null, null, CommandType.StoredProcedure);


                    return dt;
                }
            }

            public override void SetQueryParams(ReportPtypeCategoryPageParams argument)
            {
                // The whole object is replaced rather than copied field by field, so a null
                // argument makes Query return an empty table.
                this.queryParams = argument;
            }
        }
    }
}
