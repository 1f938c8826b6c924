/*
 * Loads the rows for the memo product query report by running the Web_MemoPtypeQuery stored
 * procedure. The rows are returned as a DataTable to the ReportMemoryDataSource base. Filters come
 * from the MemoPtypeLinePageParams given to the constructor, and the current session's EID is sent
 * as the operator.
 */
using Galbenia.Web;
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSource
{
    [Serializable]
    public class MemoPtypeLineDataSource : ReportMemoryDataSource<MemoPtypeLinePageParams>
    {
        /// <summary>
        /// The session connection string and the params go to the base, and queryParams is also
        /// assigned here, so Query reads the object passed in.
        /// </summary>
        public MemoPtypeLineDataSource(MemoPtypeLinePageParams queryParams)
        : base(DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            this.queryParams = queryParams;
        }

        protected override System.Data.DataTable Query()
        {
            var sparams = new DbConnection.SqlDbParameters();
            sparams.Add("@OperatorID", SessionManager.EID);
            // Each of the four ID list filters passes through AsEmptyIfNull before it is added,
            // while MemoType below is added unchanged.
            sparams.Add("@PIDs", this.queryParams.PIDs.AsEmptyIfNull());
            sparams.Add("@BrandIDs", this.queryParams.BrandIDs.AsEmptyIfNull());
            sparams.Add("@PCIDs", this.queryParams.PCIDs.AsEmptyIfNull());
            sparams.Add("@DealBIDs", this.queryParams.DealBIDs.AsEmptyIfNull());
            sparams.Add("@MemoType", this.queryParams.MemoType);
            
               
                var data = new DataTable();
                using (var dbContext = this.DbContextFactory.Create())
                {
                    // Passes commandTimeout 120 for this procedure, and the using block disposes
                    // the context once the table has been read.
                    data = dbContext.QueryDataTable("Web_MemoPtypeQuery", sparams, commandTimeout: 120, commandType: CommandType.StoredProcedure);
                }
                return data;
        }

        /// <summary>
        /// The body is empty, so arguments given here are ignored and the filters stay those from
        /// the constructor.
        /// </summary>
        public override void SetQueryParams(MemoPtypeLinePageParams argument)
        {

        }

        /// <summary>
        /// Returns a fixed Chinese title naming the memo product query report.
        /// </summary>
        public override string reportName()
        {
            return "记忆商品查询";
        }
    }
   

}
