/*
 * Loads the initial-products report rows by running the database command Gp_IniProduct and handing
 * the DataTable to the memory provider base class. The constructor turns on memory sorting.
 * SetQueryParams copies filters from the page parameters into queryParams, and Query builds its
 * parameters only from queryParams, so a field that is not copied there does not reach the
 * command. The qty and total columns are registered for summaries.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Tree
{
    /// <summary>
    /// 期初在产品（结存查询）
    /// </summary>
    [Serializable]
    public class IniProductDataProvider : MemoryDataProviderBase<IniProductPageParam>
    {
        /// <summary>
        /// The base constructor gets the session connection string and the page argument.
        /// </summary>
        public IniProductDataProvider(IniProductPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            UseMemorySort = true;
            // Only IfLine 1 turns IsFirstSkipQuery off. Other values keep the base setting.
            if (argument.IfLine==1) 
            {
                IsFirstSkipQuery = false; 
            }
        }

        public override void SetQueryParams(IniProductPageParam argument)
        {
            // OperatorId is not copied here. Query uses whatever queryParams already holds, which
            // IniProductPageParam's constructor sets from SessionManager.EID.
            queryParams.WID = argument.WID;
            queryParams.PID = argument.PID;          
            queryParams.UserCode = argument.UserCode;
            queryParams.PFullName = argument.PFullName;
            queryParams.SID = argument.SID;
            queryParams.FromBillType = argument.FromBillType;
            queryParams.IfLine = argument.IfLine;
            queryParams.Parid = argument.Parid;
        }

        protected override DataTable Query()
        {


            var dbParams = new SqlDbParameters();
            dbParams.Add("@OperatorId", this.queryParams.OperatorId);
            dbParams.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            dbParams.Add("@parid", this.queryParams.Parid.AsEmptyIfNull());
            dbParams.Add("@WID", this.queryParams.WID.AsEmptyIfNull());           
            dbParams.Add("@UserCode", this.queryParams.UserCode.AsEmptyIfNull()); 
            dbParams.Add("@FullName", this.queryParams.PFullName.AsEmptyIfNull());
            // IfLine and SID are passed as ints, so they are never null.
            dbParams.Add("@ifLine", this.queryParams.IfLine);
            dbParams.Add("@SID", this.queryParams.SID);           
            DataTable dt = null;
            using (IDbContext dbObj = this.DbContextFactory.Create())
            {
                // The context is disposed as soon as the table is filled. The returned DataTable
                // stays usable after that.
                dt = dbObj.QueryDataTable("Gp_IniProduct", dbParams, commandTimeout: 3600);
            }
            return dt;
        }
        /** 汇总 **/
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items) 
        {
            // Summaries are requested only for qty and total.
            items.Add("qty");
            items.Add("total");
        }    
    }
}
