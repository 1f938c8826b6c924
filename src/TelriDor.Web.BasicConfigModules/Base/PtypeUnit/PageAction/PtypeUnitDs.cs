/*
 * Provides the product unit list as an in-memory data provider. Query loads UId, UserCode,
 * FullName and Comment for every unit, ordered by UserCode. The four navigation helpers walk the
 * rows of that result to find the UID of the neighbouring, first or last row. Each helper skips
 * rows whose UID text is empty and returns -1 when it finds none, and PtypeUnitEdit turns -1 into
 * a disabled button.
 */
using System;

using TelriDor.DbConnection;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences;
using System.Data.SqlClient;
using JalviTec.ORM;
using System.Data;
namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageAction
{
    [Serializable]
    public class PtypeUnitDs : MemoryDataProviderBase<PTypeUnitListPageParams>
    {
        public PtypeUnitDs(PTypeUnitListPageParams pageparams)
            : base(ConnectionUtils.GetSessionConnectionString, pageparams, false)
        {
        }

        protected override DataTable Query()
        {
            string sql = @"SELECT UId,UserCode,FullName,Comment FROM Bas_Ptype_Unit order by UserCode";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable(sql, null);
            }
        }

        /// <summary>
        /// Does nothing; the query takes no filter, so the passed parameters are ignored.
        /// </summary>
        public override void SetQueryParams(PTypeUnitListPageParams argument)
        {
        }
      
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans forward from the row after now. With 4 rows, now=1 and an empty UID in row 2,
            // it returns row 3's UID. With now=3 the loop never runs and -1 comes back.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["UID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["UID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            // Mirrors GetNextID, moving backwards. With now=0 the loop is skipped and -1 is
            // returned, so the first row has no previous id.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["UID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["UID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first non-empty UID from the top, or -1 for an empty table.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["UID"].ToString()))
                {
                    return int.Parse(rows[i]["UID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            // Searches from the end. An empty table, or one with no non-empty UID, gives -1.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["UID"].ToString()))
                {
                    return int.Parse(rows[i]["UID"].ToString());
                }
            }
            return -1;
        }

    }
}
