/*
 * Provides the cost freeze dates for a page. The data provider reads every row of
 * Costing_FrozenDate, newest frozendate first, into a DataTable. FrozeBusinessPageParam carries
 * the page state and takes its operator id from the session when it is built. SetQueryParams
 * ignores its argument, so the query is the same for any page param.
 */
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.ReportModules.Service
{
    public class FrozeBusinessInput
    {
        public string FrozeDate { get; set; }

        public int SID { get; set; }
    }

    [System.Serializable]
    public class FrozeBusinessDataProvider : MemoryDataProviderBase<FrozeBusinessPageParam>
    {
        public FrozeBusinessDataProvider(FrozeBusinessPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, false)
        {
        }

        public override void SetQueryParams(FrozeBusinessPageParam argument)
        {
        }

        protected override DataTable Query()
        {
            // The using block disposes the database context once the table has been read.
            using (var db = DbContextFactory.Create())
            {
                // The parameter set stays empty because the SQL has no placeholders.
                var sqlParameters = new SqlDbParameters();
                string strCmd = "SELECT * FROM Costing_FrozenDate order by frozendate desc ";   
                return db.QueryDataTable(strCmd, sqlParameters);            
            }
        }
    }

    [System.Serializable]
    public class FrozeBusinessPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public FrozeBusinessPageParam()
            : base()
        {
            // Defaults to the session's EID when created; a later assignment through the setter
            // replaces it.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string SID { get; set; }
        public string FrozeDate { get; set; }
    }

}
