/*
 * Loads the standard BOM list for a page by mapping the page's filter fields onto parameters of
 * Web_QueryStandardBom and returning its rows as a DataTable. The base class is given the session
 * connection string and the params. SetQueryParams replaces the params that the next Query reads.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    public class StandardBomDataProvider : MemoryDataProviderBase<StandardBOMPageParams>
    {
        public StandardBomDataProvider(StandardBOMPageParams param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {

        }

        public override void SetQueryParams(StandardBOMPageParams arguemnt)
        {
            queryParams = arguemnt;
        }

        protected override DataTable Query()
        {
            var parames = new SqlDbParameters();

            parames.Add("@typeid", queryParams.TypeId);
            parames.Add("@bomcode", queryParams.BomCode);
            parames.Add("@bomname", queryParams.BomName);
            // Null becomes empty, and only leading and trailing commas are removed, so ",12,15,"
            // is sent as "12,15". Inner commas stay as list separators.
            parames.Add("@pid", (queryParams.PID ?? "").Trim(','));
            parames.Add("@maker", (queryParams.Maker ?? "").Trim(','));
            parames.Add("@comment", queryParams.Comment);
            parames.Add("@ifaudit", queryParams.IfAudit);
            // The attachment filter is always sent as -1, whatever the page params hold.
            parames.Add("@ifattachfiles", -1);
            // Results are scoped to the current session's EID.
            parames.Add("@eid", SessionManager.EID);
            // The context is disposed once the table has been read.
            using (IDbContext connection = IocInstance.Resolve<IDbContextFactory>().Create())
                return connection.QueryDataTable("Web_QueryStandardBom", parames);
        }
    }


}
