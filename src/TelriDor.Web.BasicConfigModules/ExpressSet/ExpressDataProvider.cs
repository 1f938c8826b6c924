/*
 * Supplies the express company list as an in-memory table, plus helpers that find neighbouring
 * rows in it. Query filters Bas_ExpressCompany by partial code and name matches and by the stop
 * flag, joins the shipper name, and turns the query-service flag and DealRange codes into display
 * text. The navigation methods walk a DataRowCollection from a position, skip rows whose ID is
 * empty, and return -1 when nothing is found.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Data;
using TelriDor;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    /// <summary>
    /// 快递
    /// </summary>
    [Serializable]
    public class ExpressDataProvider : MemoryDataProviderBase<ExpressPageParam>
    {
        public ExpressDataProvider(ExpressPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        { }
        protected override DataTable Query() {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                // An empty filter turns the LIKE pattern into '%%', which matches every row.
                parameters.Add("@fullname", queryParams.FullName.AsEmptyTrimIfNull());
                parameters.Add("@usercode", queryParams.UserCode.AsEmptyTrimIfNull());
                parameters.Add("@isstop", queryParams.IsStop);
                // DealRange is a comma list of codes. Each code is mapped to a text (0, 1, 2, or
                // anything else), and the texts are rejoined with commas. Deleted!=@isstop hides
                // rows whose Deleted equals IsStop, so the default IsStop 1 hides stopped
                // companies and 0 shows only those whose Deleted is not 0.
                var sql =
                    @"select  e.*,s.ShipperName,case isqueryservice when 0 then '不能' else '能' end as queryservice,
STUFF((SELECT ',' +( case t.A when '0' then '国内同城' when '1' then '国内异地' when '2' then '港澳台' else '国际' end  )  
FROM dbo.f_split(DealRange,',') T  FOR XML PATH('')),1,1,'') dealrangename from Bas_ExpressCompany e left join Bas_Shipper s on e.ShipperID=s.ID where e.UserCode LIKE '%'+@usercode+'%' and 
e.FullName LIKE '%'+@fullname+'%' and e.Deleted!=@isstop"; 

                return conn.QueryDataTable(sql, parameters);
            }
        }
        public override void SetQueryParams(ExpressPageParam argument) {
            // Only IsStop is copied from the new argument here.
            queryParams.IsStop = argument.IsStop;
        }

        #region 上一条下一条移动条

        public int GetNextID(DataRowCollection rows, int now) {
            // Example: with IDs 4, empty and 9 and now 0, the empty row is skipped and 9 is
            // returned. Starting from the last row, the loop never runs and -1 is returned.
            for (; now < rows.Count - 1; now++) {
                if (!string.IsNullOrEmpty(rows[now + 1]["ID"].ToString())) {
                    return int.Parse(rows[now + 1]["ID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now) {
            // Mirrors GetNextID going backwards. From row 0 the loop never runs, so -1 is
            // returned.
            for (; now > 0; now--) {
                if (!string.IsNullOrEmpty(rows[now - 1]["ID"].ToString())) {
                    return int.Parse(rows[now - 1]["ID"].ToString());
                }
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows) {
            // Returns the first non-empty ID scanning from the top, or -1 for an empty collection.
            for (int i = 0; i <= rows.Count - 1; i++) {
                if (!string.IsNullOrEmpty(rows[i]["ID"].ToString())) {
                    return int.Parse(rows[i]["ID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows) {
            // Returns the first non-empty ID scanning from the bottom, or -1 for an empty
            // collection.
            for (int i = rows.Count - 1; i >= 0; i--) {
                if (!string.IsNullOrEmpty(rows[i]["ID"].ToString())) {
                    return int.Parse(rows[i]["ID"].ToString());
                }
            }
            return -1;
        }

        #endregion

    }
}
