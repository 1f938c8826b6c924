/*
 * In-memory pager source for the cargo list. Query runs Web_GetCargoTypeInfo for the session
 * operator using the code, name and deleted filters in queryParams. SetQueryParams clears the
 * cache and copies in new filters. The Get*ID methods return the next, previous, first or last
 * CARGOID in a row collection.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.Cargo.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Cargo.DataSources
{
    [Serializable]
    public class CargoListPagerDataSource : MemoryDataProviderBase<CargoListPageParams>
    {
        public CargoListPagerDataSource(CargoListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        protected override DataTable Query()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                // Null filters are sent as empty strings.
                parameters.Add("@UserCode", queryParams.UserCode ?? string.Empty);
                parameters.Add("@fullname", queryParams.FullName ?? string.Empty);
                parameters.Add("@ifDeleted", queryParams.Deleted);

                return dbContext.QueryDataTable(@"Web_GetCargoTypeInfo", parameters);
            }
        }

        public override void SetQueryParams(CargoListPageParams argument)
        {
            // The whole cache is cleared before the three filter fields are replaced; any other
            // fields of queryParams keep their values.
            Settings.CacheProvider.ClearAll();
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.Deleted = argument.Deleted;
        }

        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans from now+1 to the last row and returns the first non-empty CARGOID, skipping
            // DBNull values because they become empty strings. Example: ids 5, null, 9 with now 0
            // returns 9; with now at the last row it returns -1.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["CARGOID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["CARGOID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            // Mirror of GetNextID that scans from now-1 down to row 0. A now of 0 returns -1 at
            // once.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["CARGOID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["CARGOID"].ToString());
                }
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            // Returns -1 when there are no rows or only empty values. A non-numeric value makes
            // int.Parse throw.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["CARGOID"].ToString()))
                {
                    return int.Parse(rows[i]["CARGOID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["CARGOID"].ToString()))
                {
                    return int.Parse(rows[i]["CARGOID"].ToString());
                }
            }
            return -1;
        }
    }
}
