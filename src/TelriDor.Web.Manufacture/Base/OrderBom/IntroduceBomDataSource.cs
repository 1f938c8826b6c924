/*
 * Feeds the BOM list by running the Web_QueryStandardBom stored procedure once with the page
 * filters and the session EID. It returns the whole result as a DataTable for the in-memory
 * provider base. SetQueryParams replaces the filters used by the next Query call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    [Serializable]
    public class IntroduceBomDataSource : MemoryDataProviderBase<IntroduceBomPageParams>
    {
        public IntroduceBomDataSource(IntroduceBomPageParams pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
        }

        public override void SetQueryParams(IntroduceBomPageParams argParams)
        {
            queryParams = argParams;
        }

        protected override DataTable Query()
        {
            var parm = new SqlDbParameters();
            parm.Add("@ifaudit", queryParams.IfAudit);
            parm.Add("@ifattachfiles", queryParams.IfAttachFiles);
            // A null TypeId is sent as "00000".
            parm.Add("@typeid", queryParams.TypeId ?? "00000");
            parm.Add("@bomcode", queryParams.BomCode);
            parm.Add("@bomname", queryParams.BomName);
            // Null becomes empty and outer commas are trimmed, so ",12,15," is sent as "12,15"
            // while inner commas stay; Maker below is handled the same way.
            parm.Add("@pid", (queryParams.Pid ?? "").Trim(','));
            parm.Add("@bomversion", queryParams.BomVersion);
            parm.Add("@comment", queryParams.Comment);
            parm.Add("@maker", (queryParams.Maker ?? "").Trim(','));
            parm.Add("@eid", SessionManager.EID);
            DataTable detailTable;
            // The context is disposed as soon as the table has been read.
            using (var context = DbContextFactory.Create())
            {
                detailTable = context.QueryDataTable("Web_QueryStandardBom", parm,
                    commandType: CommandType.StoredProcedure);
            }
            return detailTable;
        }
    }
}
