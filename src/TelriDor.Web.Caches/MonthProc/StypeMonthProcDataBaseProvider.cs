/*
 * Loads the current-period month-process rows from the tenant database and returns a map from sid
 * to that row. Each row carries the period id fields and a start date. The start date is taken
 * from the sid's user config number 4, falling back to dbo.F_Get_Date applied to the period begin.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;

namespace TelriDor.Web.Caches.MonthProc
{
    public class StypeMonthProcDataBaseProvider : DataBaseProvider
    {
        public StypeMonthProcDataBaseProvider(IDbContextFactory factory)
                                : base(factory)
        {
        }

        protected override object GetData(IUserContext tenantIdInfo)
        {

            string SQL = @"SELECT  pc.[sid]
		                                    ,ap.fbegin
		                                    ,ap.fend
		                                    ,ap.fperiod
		                                    ,ap.fyear,
		                                    ISNULL(bt.value,dbo.F_Get_Date(ap.FBegin,0))  as startdate
                                    FROM Sys_MonthProc pc INNER JOIN ac_period ap ON pc.period = ap.id
                                         LEFT JOIN (SELECT value,[sid] FROM  sys_stype_userconfig  where ConfigNO=4) bt ON pc.[sid]=bt.[sid]
                                    WHERE monthno = '本期' ";

            IHashObjectList ds;
            using (var _DB = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                var allData = _DB.Select(SQL);
                // A null result counts as no rows, so the method returns an empty map.
                if (allData == null)
                {
                    allData = new HashObjectList();
                }
                ds = allData;
            }

            //转换为IHashObject
            IHashObject dataSource = new HashObject();
            foreach (var item in ds)
            {
                string sid = item.GetValue<string>("sid");
                // Each row is copied into its own object; a sid that appears in several rows keeps
                // the last one.
                dataSource[sid] = new HashObject(item);
            }
            return dataSource;
        }
    }
}
