/*
 * Fetches the serial numbers stored for one PID and KID, with an optional substring filter on the
 * serial. SetQueryParams copies the page parameters into queryParams, and Query reads PID, KID and
 * QuerySerial from there to run one parameterized select.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;

using JalviTec.ORM;

using TelriDor.Web.BasicConfigModules.BusinessIni.IniStock;

using TelriDor.DbConnection;


namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Serial
{
    [Serializable]
    public class SerialDataProvider : MemoryDataProviderBase<SerialPageParam>
    {
        public SerialDataProvider(SerialPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {

            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(SerialPageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.KID = argument.KID;
            queryParams.SID = argument.SID;
            queryParams.QuerySerial = argument.QuerySerial;
        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();


            // Only rows with state 1 are returned, ordered by serial. QuerySerial is wrapped in
            // '%' on the SQL side, so "A1" matches "XA12", an empty value matches every serial,
            // and a % or _ in the input still acts as a wildcard.
            string sqlcmd = @"Select Serial,remarks1,remarks2 From main_InitPTypeSerial where PID=@PID and KID=@KID and state in (1) and serial like '%' + @QuerySerial + '%' order by serial";

            param.Add("@PID", queryParams.PID);
            param.Add("@KID", queryParams.KID);
            param.Add("@QuerySerial", queryParams.QuerySerial.AsEmptyIfNull());


            DataTable data = null;


            using (var context = this.DbContextFactory.Create())
            {
                data = context
                        .QueryDataTable(sqlcmd, param, commandType: CommandType.Text);
            }

            return data;
        }
    }
}
