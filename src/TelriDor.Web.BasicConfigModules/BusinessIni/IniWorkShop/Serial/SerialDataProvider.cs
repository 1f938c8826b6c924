/*
 * Looks up serial numbers with their two remarks for one unit and warehouse, keeping only rows in
 * state 50 whose serial contains the search text, ordered by serial. SetQueryParams copies page
 * values into the base class's queryParams, and Query builds its SQL parameters from queryParams
 * alone, so values must be set there before a query runs.
 */
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Serial
{
    [Serializable]
    public class SerialDataProvider : MemoryDataProviderBase<SerialPageParam>
    {
        public SerialDataProvider(SerialPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(SerialPageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.WID = argument.WID;
            queryParams.SID = argument.SID;
            queryParams.QuerySerial = argument.QuerySerial;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The search text is bound as a parameter and wrapped in % on the SQL side, so
            // QuerySerial "A1" matches "XA1Z"; an empty value gives '%%' and matches every
            // non-null serial.
            string strSql = "Select Serial,remarks1,remarks2 From main_InitPTypeSerial where PID=@PID and WID=@WID and state=50 and serial like '%' + @QuerySerial + '%' order by serial";
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@WID", queryParams.WID);
            parameters.Add("@QuerySerial", queryParams.QuerySerial.AsEmptyIfNull());
            DataTable dataTable = null;
            using (var dbContext = DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable(strSql, parameters, null, null, CommandType.Text, true);
            }
            return dataTable;
        }
    }
}
