/*
 * Fetches the stock search rows for the current session by calling the Web_SearchBase stored
 * procedure once, and offers helpers that walk the returned rows to find neighbouring, first and
 * last KID values. Query combines the filters held in queryParams with session values (EID,
 * account id) and the app root path, and disposes its database context when it is done.
 * SetQueryParams refreshes only the deleted flag, user code and full name, so ParId, the date
 * range and ShowPath keep the values given to the constructor. The KID helpers skip rows whose KID
 * text is empty and return -1 when none is found.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.Common;
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using JalviTec.ORM;
using Galbenia.Web.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.DataSources
{
    [Serializable]
    public class StockLinePagerDataSource : MemoryDataProviderBase<StockLinePageParams>
    {
        public StockLinePagerDataSource(StockLinePageParams pageparams) : base(ConnectionUtils.GetSessionConnectionString, pageparams)
        {
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@EID", SessionManager.EID);
                parms.Add("@Mode", BaseTypeOfSearch.Ktype);
                parms.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
                parms.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
                parms.Add("@ParID", queryParams.ParId);
                // KtypeID, FiltVal, Barcode and ParentName are always sent empty, so the
                // ParentName held in the page params does not reach the procedure.
                parms.Add("@KtypeID", string.Empty);
                parms.Add("@FiltVal", string.Empty);
                // Deleted rows are requested according to the IsDeleted query parameter.
                parms.Add("@Ifdeleted", queryParams.IsDeleted);
                parms.Add("@Barcode", string.Empty);
                parms.Add("@StartDate", queryParams.StartDate);
                parms.Add("@EndDate", queryParams.EndDate);
                parms.Add("@ParentName", string.Empty);
                // Page 1 with a page count and size of 999999999 asks the procedure for every
                // matching row in a single page; the three zero values fill the remaining paging
                // parameters.
                parms.Add("@PageNo", 1);
                parms.Add("@PageCount", 999999999);
                parms.Add("@PageSize", 999999999);
                parms.Add("@PageNumber", 0);
                parms.Add("@PageRows", 0);
                parms.Add("@PageNumberCount", 0);
                parms.Add("@rootURL", WebUtils.AppRootPath);
                parms.Add("@AccountID", SessionManager.AccountId());
                parms.Add("@ShowPath", queryParams.ShowPath);
                return db.QueryDataTable("Web_SearchBase", parms, null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(StockLinePageParams argument)
        {
            queryParams.IsDeleted = argument.IsDeleted;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
        }

        /// <summary>
        /// Scans forward from row now+1 and parses the first non-empty KID. For KIDs "5", "", "9"
        /// and now 0, it skips row 1 and returns 9. When now is the last row the loop never runs
        /// and -1 comes back. A non-numeric KID makes int.Parse throw, and a DBNull KID reads as
        /// empty.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (int i = now; i < rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i + 1]["KID"].ToString()))
                {
                    return int.Parse((rows[i + 1]["KID"].ToString()));
                }
            }
            return -1;
        }

        /// <summary>
        /// Mirrors GetNextID but scans backward from row now-1, so now 0 always gives -1.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (int i = now; i > 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i - 1]["KID"].ToString()))
                {
                    return int.Parse((rows[i - 1]["KID"].ToString()));
                }
            }
            return -1;
        }

        /// <summary>
        /// 获取首条记录ID
        /// </summary>
        /// <param name="rows"></param> 
        /// <returns></returns>
        public int GetFirstID(DataRowCollection rows)
        {
            // An empty row collection returns -1.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["KID"].ToString()))
                {
                    return int.Parse((rows[i]["KID"].ToString()));
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取最后一条记录ID
        /// </summary>
        /// <param name="rows"></param> 
        /// <returns></returns>
        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["KID"].ToString()))
                {
                    return int.Parse((rows[i]["KID"].ToString()));
                }
            }
            return -1;
        }
    }
}
