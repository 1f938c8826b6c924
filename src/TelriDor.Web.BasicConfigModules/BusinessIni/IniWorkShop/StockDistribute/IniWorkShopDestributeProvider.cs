/*
 * Feeds the stock-distribution page from the GP_Ini_WorkShop_Distribute stored procedure.
 * SetQueryParams copies unit ID, end date and SID into the base class's queryParams. Query reads
 * them back, adds the session's EID as operator, and returns the procedure's result as a
 * DataTable.
 */
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data;

using System.Web;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.StockDistribute
{
    [Serializable]
    public class IniWorkShopDestributeProvider : MemoryDataProviderBase<IniWorkShopDestributePageParam>
    {
        public IniWorkShopDestributeProvider(IniWorkShopDestributePageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(IniWorkShopDestributePageParam argument)
        {
            this.queryParams.PID = argument.PID;//单位ID
            this.queryParams.EndDatePoint = argument.EndDatePoint;//结束日期
            this.queryParams.SID = argument.SID;
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator comes from SessionManager.EID when Query runs, not from the page
            // parameters.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@PID", queryParams.PID);
            // EndDatePoint goes to the procedure as unparsed text, and a null value passes through
            // AsEmptyIfNull first.
            parameters.Add("@EndDatePoint", queryParams.EndDatePoint.AsEmptyIfNull());
            parameters.Add("@SID", queryParams.SID.AsEmptyIfNull());
            DataTable dataTable = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("GP_Ini_WorkShop_Distribute", parameters, null, null, CommandType.StoredProcedure, true);
            }
            return dataTable;
        }

    }
}
